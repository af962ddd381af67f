using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Velrovo.Platform.Toolbox
{
    /// <summary>
    /// Assembly helper class.
    /// </summary>
    public class AppAssembly
    {
        internal AppAssembly(Assembly asm)
        {
            Asm = asm;
        }

        /// <summary>
        /// Gets the originial Assembly object.
        /// </summary>
        public Assembly Asm { get; private set; }

        /// <summary>
        /// Gets the name of the assembly
        /// </summary>
        public string Name => Asm?.GetName()?.Name ?? "";

        private string InfoAttributeValue(Type attributeType)
        {
            string sRet = "";
            // Reads the attribute from this instance's Asm.
            var args = Asm?.CustomAttributes.FirstOrDefault(a => a.AttributeType == attributeType)?.ConstructorArguments;

            if (args != null && args.Count > 0)
            {
                // The argument's ToString puts string values in quotes; one leading and one
                // trailing quote are stripped.
                sRet = args[0].ToString();
                if (sRet.StartsWith("\"")) { sRet = sRet.Substring(1); } // von Anfang
                if (sRet.EndsWith("\"")) { sRet = sRet.Substring(0, sRet.Length - 1); } // von Ende
            }

            return sRet;
        }

        /// <summary>
        /// Gets AssemblyTitle attribute value.
        /// </summary>
        public string Title => InfoAttributeValue(typeof(AssemblyTitleAttribute));

        /// <summary>
        /// Gets AssemblyCompany attribute value.
        /// </summary>
        public string Company => InfoAttributeValue(typeof(AssemblyCompanyAttribute));

        /// <summary>
        /// Gets AssemblyProduct attribute value.
        /// </summary>
        public string Product => InfoAttributeValue(typeof(AssemblyProductAttribute));

        /// <summary>
        /// Gets AssemblyCopyright attribute value.
        /// </summary>
        public string Copyright => InfoAttributeValue(typeof(AssemblyCopyrightAttribute));

        /// <summary>
        /// Gets AssemblyDescription attribute value.
        /// </summary>
        public string Description => InfoAttributeValue(typeof(AssemblyDescriptionAttribute));

        /// <summary>
        /// Gets AssemblyTrademark attribute value.
        /// </summary>
        public string Trademark => InfoAttributeValue(typeof(AssemblyTrademarkAttribute));

        /// <summary>
        /// Gets the full version.
        /// </summary>
        public Version Version => Asm?.GetName()?.Version ?? new Version(0, 0, 0, 0);

        /// <summary>
        /// Gets the major.minor.build version only.
        /// </summary>
        public string Version3
        {
            get
            {
                // A version with all four parts is cut to three; otherwise Version.ToString(3) is
                // used.
                string[] parts = Version.ToString().Split('.');
                if (parts.Length == 4)
                {
                    return $"{parts[0]}.{parts[1]}.{parts[2]}";
                }
                else
                {
                    return Version.ToString(3);
                }
            }
        }

        /// <summary>
        /// Gets the major.minor version only.
        /// </summary>
        public string Version2
        {
            get
            {
                string[] parts = Version.ToString().Split('.');
                if (parts.Length == 4)
                {
                    return parts[0] + "." + parts[1];
                }
                else
                {
                    return Version.ToString(2);
                }
            }
        }

        /// <summary>
        /// Gets the filename of the DLL or EXE without the path.
        /// </summary>
        public string Filename => Asm != null ? Path.GetFileName(Asm.Location) : "";

        /// <summary>
        /// Gets the folder of the DLL or EXE with a backslash at the end.
        /// </summary>
        public string Folder => Asm != null ? Path.GetDirectoryName(Asm.Location) + Path.DirectorySeparatorChar : "";

        /// <summary>
        /// Gets the folder of the DLL or EXE using CodeBase without quotes and without the filename - useful for external DLL folder.
        /// </summary>
        public string CodeBaseFolder
        {
            // CodeBase vs. Location: what works on network drives and what does not
            get
            {
                // Returns an empty string when there is no assembly.
                string codebase = "";
                if (Asm != null)
                {
                    // Normalises slashes and strips a "file:\" prefix so URI-style locations
                    // become plain paths.
                    bool isUnc = Asm.Location.Replace("/", "\\").StartsWith(@"\\");
                    codebase = Asm.Location.Replace("/", "\\").Replace(@"file:\", "");
                    // Strips leading backslashes (except on network paths) but keeps at least one
                    // character, so GetDirectoryName never receives an empty string.
                    while (!isUnc && codebase.StartsWith(@"\") && codebase.Length > 1) { codebase = codebase.Substring(1); } // bei " \" startet die methode mit "path.isRooted()==true" bei einem leeren string eine exception!!!!!
                    codebase = Path.GetDirectoryName(codebase);
                }
                return codebase;
            }
        }


        /// <summary>
        /// Gets the full path including filename
        /// </summary>
        public string FullPath => Asm?.Location ?? "";

        /// <summary>
        /// Gets the date the file was changed for the last time (readonly).
        /// </summary>
        public DateTime FileDate => Asm != null ? File.GetLastWriteTime(FullPath) : DateTime.MinValue;

        /// <summary>
        /// Gets the date the file was changed for the last time (UTC).
        /// </summary>
        public DateTime FileDateUtc => Asm != null ? File.GetLastWriteTimeUtc(FullPath) : DateTime.MinValue;

        /// <summary>
        /// Explicitly converts a System.Reflection.Assembly object to an App.Assemblies object.
        /// </summary>
        /// <param name="source">The System.Reflection.Assembly</param>
        /// <returns></returns>
        public static explicit operator AppAssembly(Assembly source)
        {
            // Every conversion creates a new wrapper; wrappers of the same assembly are distinct
            // objects.
            return new AppAssembly(source);
        }

        /// <summary>
        /// Gets the assemblies name, if set by the AssemblyName() attribute. Otherwise the namespace of the assembly.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// An assembly, obtained by an Find*() method (external or same app).
    /// </summary>
    public class ReflectedAssembly : AppAssembly
    {
        /// <summary>
        /// MatchingTypes starts as null and is set only by the Find search.
        /// </summary>
        internal ReflectedAssembly(Assembly asm) : base(asm)
        {
            MatchingTypes = null;
        }

        /// <summary>
        /// Gets all types, matching the object type or implements the requested interface. Never null - could be empty though.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Type> MatchingTypes { get; internal set; }

        /// <summary>
        /// Explicitly converts a System.Reflection.Assembly object to an App.ReflectedAssembly object.
        /// </summary>
        /// <param name="source">The System.Reflection.Assembly</param>
        /// <returns></returns>
        public static explicit operator ReflectedAssembly(Assembly source)
        {
            // A new ReflectedAssembly is created on each conversion, so each search attaches its
            // own MatchingTypes.
            return new ReflectedAssembly(source);
        }
    }
}
