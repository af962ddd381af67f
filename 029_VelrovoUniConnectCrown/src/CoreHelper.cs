/*
 * Returns providedName unless it is empty; otherwise it returns the type name, "#", and a unique
 * id.
 */
using System;
using Velrovo.Platform.Toolbox;

namespace Velrovo.UniConnect.Crown {
  internal static class CoreHelper {
    public static string GetUniqueObjectName(Type type, string providedName = "") {
      if (providedName != "") { return providedName; }

      return type.Name + "#" + UniqueId.GetLongId;
    }
  }
}
