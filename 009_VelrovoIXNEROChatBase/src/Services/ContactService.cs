using System.Collections.Concurrent;
using Velrovo.IXNERO.ChatBase.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.Abstractions.Services;
using Velrovo.IXNERO.ChatBase.Protocol;

namespace Velrovo.IXNERO.ChatBase.Services;

/// <summary>
/// Service class for managing contacts.
/// </summary>
public class ContactService : IContactService
{
    /// <summary>
    /// Gets a dictionary of contact availabilities.
    /// </summary>
    public IReadOnlyDictionary<string, CumulatedAvailability> ContactAvailabilities => contactAvailability;

    private readonly ConcurrentDictionary<string, CumulatedAvailability> contactAvailability;
    private readonly IProtocol protocol;

    /// <summary>
    /// Initializes a new instance of the <see cref="ContactService"/> class.
    /// </summary>
    /// <param name="protocol">The ChatBase protocol.</param>
    /// <exception cref="ArgumentNullException">Thrown when protocol is null.</exception>
    public ContactService(IProtocol protocol)
    {
        this.protocol = protocol ?? throw new ArgumentNullException(nameof(protocol));
        contactAvailability = new();
    }

    /// <summary>
    /// Gets the availability of a contact by the specified key and indicates whether the key was existing before the execution of this method.
    /// </summary>
    /// <param name="key">The key of the contact.</param>
    /// <returns>The availability of the contact.</returns>
    public CumulatedAvailability GetOrAddContactAvailability(string key) => 
        contactAvailability.GetOrAdd(key, new CumulatedAvailability());

    /// <summary>
    /// Adds or skips the availability of a contact. If availability for the id is already existing, the availability is not added.
    /// </summary>
    /// <param name="id">The id of the contact.</param>
    /// <param name="availability">The availability to add or skip.</param>
    /// <returns>True if the availability was added successfully; false otherwise.</returns>
    public bool AddOrSkipContactAvailability(string id, CumulatedAvailability availability)
    {
        ArgumentException.ThrowIfNullOrEmpty(id, nameof(id));
        // An existing entry is never replaced; false tells the caller that its instance was not
        // stored.
        return contactAvailability.TryAdd(id, availability);
    }

    /// <summary>
    /// Removes the availability of a contact if it exists.
    /// </summary>
    /// <param name="id">The id of the contact.</param>
    public bool RemoveContactAvailabilityIfExists(string id)
    {
        ArgumentException.ThrowIfNullOrEmpty(id, nameof(id));
        return contactAvailability.TryRemove(id, out _);
    }

    /// <summary>
    /// Determines if a windows resource is online based on its availability.
    /// </summary>
    /// <param name="id">The id of the windows resource.</param>
    /// <returns>True if the windows resource is online; otherwise, false.</returns>
    public bool IsWindowsResourceOnline(string id)
    {
        // ConcurrentDictionary throws on a null key, so null is answered as offline instead.
        if (id is null) return false;
        bool success = contactAvailability.TryGetValue(id, out var availability);
        // Online requires an entry for the id and that entry reporting the Windows resource as
        // online.
        return success && availability is not null && availability.IsWindowsResourceOnline(id);
    }
}
