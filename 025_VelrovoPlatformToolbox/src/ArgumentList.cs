using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;

namespace Velrovo.Platform.Toolbox
{
    /// <summary>
    /// Contains and provides acecss to commandline arguments
    /// </summary>
    public class ArgumentList : IEnumerable<CommandlineArgument>
    {
        /// <summary>
        /// The sequence is kept as given and enumerated again on each lookup or enumeration.
        /// </summary>
        private readonly IEnumerable<CommandlineArgument> args;

        /// <summary>
        /// Initializes the argument list
        /// </summary>
        /// <param name="arguments">The array of arguments to init the list with</param>
        internal ArgumentList(IEnumerable<CommandlineArgument> arguments)
        {
            // No copy is taken; the list reflects whatever the passed sequence yields.
            args = arguments;
        }

        /// <summary>
        /// Gets an argument by its assumed position in passed args array
        /// </summary>
        /// <param name="index">The index of the argument</param>
        /// <returns>An <see cref="CommandlineArgument"/> with the indexed argument or null</returns>
        public CommandlineArgument this[int index] => args.Where(a => a.Index == index).FirstOrDefault();

        /// <summary>
        /// Gets an argument by its key (should be the same as this[index] if the argument is passed on first position with no key)
        /// </summary>
        /// <param name="key">The key to lookup</param>
        /// <param name="ignoreCase">Set the key search to case insensitive</param>
        /// <returns>An <see cref="CommandlineArgument"/> with the indexed argument or null</returns>
        public CommandlineArgument this[string key, bool ignoreCase = true] => args.Where(a => a.Key.Equals(key, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal)).FirstOrDefault();

        /// <summary>
        /// Check whether this argument was passed to the command line
        /// </summary>
        /// <param name="key">The key to lookup (case insensitive)</param>
        /// <returns></returns>
        public bool Exists(string key) { return this[key, true] != null; }

        /// <summary>
        /// Returns an enumerator that iterates through this list
        /// </summary>
        /// <returns>An enumerator</returns>
        public IEnumerator<CommandlineArgument> GetEnumerator() { return args.GetEnumerator(); }

        /// <summary>
        /// Returns an enumerator that iterates through this list
        /// </summary>
        /// <returns>An enumerator</returns>
        IEnumerator IEnumerable.GetEnumerator() { return args.GetEnumerator(); }

        /// <summary>
        /// Puts out all arguments, how it was passed to the application essentially.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Arguments whose text contains a space are wrapped in quotes, and each one is
            // followed by a single space.
            args.ForEach(a => sb.Append($"{(a.ToString().Contains(" ") ? "\"" : "")}{a}{(a.ToString().Contains(" ") ? "\"" : "")} "));
            // Removes the trailing space; an empty list gives an empty string.
            if (sb.Length > 0) { sb.Length--; }
            return sb.ToString();
        }
    }
}
