/*
 * A three-way choice of Primary, Foreign, or NoneOrCustom as the catch-all.
 */
namespace Velrovo.Platform.Data;

public enum Where
{
    Primary,
    Foreign,
    NoneOrCustom
}
