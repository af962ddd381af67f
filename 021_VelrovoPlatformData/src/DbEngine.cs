/*
 * Collects the types that App.Assemblies.FindByInterface finds for "IDatabase", optionally
 * narrowed by an assembly file name or mask, and creates instances of them by full type name.
 */
using Velrovo.Platform.Toolbox;

namespace Velrovo.Platform.Data;

public class DbEngine
{
    private readonly List<Type> _creatableTypes = [];

    public DbEngine(string assemblyFileNameOrMask = "")
    {
        Initialize(assemblyFileNameOrMask);
    }

    private void Initialize(string assemblyFileNameOrMask = "")
    {
        App.Assemblies.FindByInterface("IDatabase", assemblyFileNameOrMask)
            .ForEach(ra => { _creatableTypes.AddRange(ra.MatchingTypes); });
    }

    public IEnumerable<string> DatabaseInterfaceNames => _creatableTypes.Select(type => type.FullName!);

    /// <summary>
    /// An empty name picks the first loaded type. Each call makes a new instance through the type's
    /// public parameterless constructor.
    /// </summary>
    public IDatabase GetInstance(string interfaceName = "")
    {
        if (interfaceName == "") interfaceName = DatabaseInterfaceNames.FirstOrDefault()!;
        Validate.IsNotNull(nameof(interfaceName), interfaceName, nameof(GetInstance));
        Validate.IsTrue(nameof(interfaceName) + " is loaded", DatabaseInterfaceNames.Contains(interfaceName!),
            nameof(GetInstance));
        return (IDatabase)Activator.CreateInstance(_creatableTypes.First(type => type.FullName == interfaceName))!;
    }
}
