namespace Velrovo.IXNERO.BusinessLayer.Bindings;

public interface IApplication
{
    void Restart();
}
