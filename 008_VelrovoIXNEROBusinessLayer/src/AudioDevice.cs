/*
 * Describes an audio device by a name and a display name, and identity rests on Name alone.
 */
namespace Velrovo.IXNERO.BusinessLayer;

public class AudioDevice
{
    public string Name { get; private set; }
    public string DisplayName { get; private set; }

    public AudioDevice()
    {
    }

    public AudioDevice(string name, string displayName)
    {
        this.Name = name;
        this.DisplayName = displayName;
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        // Equality needs the exact same runtime type, so a subclass never equals a base instance.
        // Display names are ignored.
        if (obj.GetType() != this.GetType())
        {
            return false;
        }

        return this.Name == ((AudioDevice)obj).Name;
    }

    public override int GetHashCode()
    {
        // A null name hashes to 0, which matches two null names comparing equal.
        return this.Name?.GetHashCode() ?? 0;
    }
}
