/*
 * Loads dependency assemblies from byte arrays embedded in the entry assembly's
 * Properties.Resources when normal binding fails. Activate must run before such an assembly is
 * first needed, because it sets the resource base name that the resolve handler reads.
 */
using System;
using System.Reflection;
using System.Resources;

namespace Velrovo.AutoUpdate.Launcher
{
    public static class EmbeddedDllHandler
    {
        private static string resourceNamespace = "";
        public static void Activate()
        {
            resourceNamespace = Assembly.GetEntryAssembly().EntryPoint.DeclaringType.Namespace + ".Properties.Resources";
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            var assemblyName = args.Name.Contains(',') ? args.Name.Substring(0, args.Name.IndexOf(',')) : args.Name.Replace(".dll", "");
            try
            {
                assemblyName = assemblyName.Replace(".", "_");

                if (assemblyName.EndsWith("_resources")) return null;
                
                var rm = new ResourceManager(resourceNamespace, Assembly.GetExecutingAssembly());

                var libraryBytes = (byte[])rm.GetObject(assemblyName);
                return Assembly.Load(libraryBytes);
            }
            catch
            {
                // A missing resource also lands here, since a null byte array makes Assembly.Load
                // throw.
                Console.WriteLine($"{assemblyName} not found.");
                return null;
            }
        }
    }
}
