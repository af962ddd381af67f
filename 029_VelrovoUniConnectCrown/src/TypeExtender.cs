using System;
using System.Collections.Generic;
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.UniConnect.Crown {
  /// <summary>
  /// This class provides methods to extend the api, registering
  /// derived types will cause deserializer to initialize derived
  /// classes instead of the native ones.
  /// </summary>
  public sealed class TypeExtender {
    /// <summary>
    /// Maps a native ApiObject type to its derived replacement, and is guarded by locking on
    /// itself. Each native type can have at most one entry.
    /// </summary>
    private readonly Dictionary<Type, Type> replacements = new Dictionary<Type, Type>();
    /// <summary>
    /// Set from the request's channel, so lookups fall back to channel-wide replacements when none
    /// is registered locally.
    /// </summary>
    internal TypeExtender ParentExtender;
        
    /// <summary>
    /// Tells the crown api not to initialize native types, but the provided derived one instead.
    /// </summary>
    /// <param name="apiNativeType">The native type.</param>
    /// <param name="replaceWith">The new type.</param>
    public void Register(Type apiNativeType, Type replaceWith) {
      if (apiNativeType.IsSubclassOf(typeof(ApiObject))) {
        if (replaceWith.IsSubclassOf(apiNativeType)) {
          // Dictionary.Add throws ArgumentException when the native type is already registered;
          // call Unregister first to change it.
          lock (replacements) { replacements.Add(apiNativeType, replaceWith); }
        } else {
          throw new InvalidOperationException($"Can not register replacement for {apiNativeType.Name} as {replaceWith.Name} is not derived from {apiNativeType.Name}.");
        }
      } else {
        throw new InvalidOperationException("Can not register replacement for " + apiNativeType.Name + ". Only types derived from ApiObject can be registered.");
      }
    }

    /// <summary>
    /// Remove a previously registered replacement for a native type.
    /// </summary>
    /// <param name="apiNativeType">The native type replacement to undo.</param>
    public void Unregister(Type apiNativeType) {
      // Removing a type that was never registered is a no-op.
      lock (replacements) {
        if (replacements.ContainsKey(apiNativeType)) {
          replacements.Remove(apiNativeType);
        }
      }
    }

    /// <summary>
    /// Query wheter a replacement is registered for the native type.
    /// </summary>
    /// <param name="apiNativeType">The type in question.</param>
    /// <returns>True if the native type has a replacement.</returns>
    public bool HasReplacementFor(Type apiNativeType) {
      lock (replacements) {
        // Checks only this extender, not ParentExtender, so it can be false while GetTypeToUseFor
        // still returns a replacement from the parent.
        return replacements.ContainsKey(apiNativeType);
      }
    }

    /// <summary>
    /// Retrieve the type to use instead of the native one. (or a higher level extender when implemented on a different channel.)
    /// </summary>
    /// <param name="type">The requests native type.</param>
    /// <returns>The actual type to use.</returns>
    public Type GetTypeToUseFor(Type type) {
      // Entries here take precedence over the parent's, and the chain ends by returning the type
      // unchanged.
      lock (replacements) {
        if (replacements.ContainsKey(type)) {
          return replacements[type];
        }

        if (ParentExtender != null) {
          return ParentExtender.GetTypeToUseFor(type);
        } else {
          return type;
        }
      }
    }
  }
}
