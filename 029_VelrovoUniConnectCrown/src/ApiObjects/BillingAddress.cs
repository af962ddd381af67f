/*
 * Reuses every Address tag unchanged; a billingAddress element resolves to this class by name.
 */
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.UniConnect.Crown.ApiObjects;

public class BillingAddress : Address
{
}
