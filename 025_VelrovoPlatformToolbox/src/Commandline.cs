using System;
using System.Collections.Generic;
using System.Linq;


namespace Velrovo.Platform.Toolbox
{
	/// <summary>
	/// An instance of a commandline arg (either formatted as key=value pair, or simple value only)
	/// </summary>
	public class CommandlineArgument
	{
		internal CommandlineArgument () {}

		/// <summary>
		/// Gets the index of the argument within the container.
		/// </summary>
		/// <remarks>
		/// Assigned an initial value of -1 because that refers to “no position known”.
		/// </remarks>
		public int Index { get; internal set; } = -1;

		/// <summary>
		/// Gets the commandline switch prefix.
		/// Holds no valid content otherwise (not even if the current item is no switch and the prefix accessed). Empty string if not a switch.
		/// <para>
		/// Slash ("/"), minus ("-") and plus ("+") char will be parsed as switch prefix by default.
		/// </para>
		/// </summary>
		public string Switch { get; internal set; } = "";

		/// <summary>
		/// Gets the commandline key for key-value-pairs.
		/// Holds no valid in the case of simple arguments (only value, no key pair)
		/// <para>
		/// Assignments (with separator char "=") after the switch will be parsed  Otherwise, key-value-modus is switched off. "A=B" would then be true key-value pair argument
		/// </para>
		/// </summary>
		public string Key { get; internal set; } = "";

		/// <summary>
		/// Gets the value commandline value.
		/// Holds no valid in the case of simple key-/value-pairs (neither switches nor assignments)
		/// <para>
		/// Assigned value after the value seprator char ("=" by default) after the switch will be parsed (if the value exists, otherwise, empty string)
		/// </para>
		/// </summary>
		public string Value { get; internal set; } = "";

		/// <summary>
		/// Indicates whether the commandline argument is a switch (including assignment, if any).
		/// </summary>
		public bool IsSwitch
		{
			get { return Switch != ""; }
		}

		/// <summary>
		/// Indicates whether this commandline argument has a value (which may appear with or without a key).
		/// </summary>
		public bool HasValue
		{
			get { return (Value != ""); }
		}

		public override string ToString()
		{
			// An argument with an empty value, such as "/a=", prints as "/a" because HasValue is
			// false.
			return this.Switch + this.Key + (HasValue ? "=" : "") + this.Value;
		}

		/// <summary>
		/// Converting to string yields only Key, so the switch prefix and any value are dropped.
		/// </summary>
		public static implicit operator string(CommandlineArgument source)
		{
			return source.Key;
		}
	}


	/// <summary>
	/// Parse commandline arguments into a list, each entry of which representing a commandline argument.
	/// <para>
	/// It will be parsed as such (all in the listed order):
	///   1. Switch Indicator (prefix; if any)
	///   2. Key (if sduch a 'key=value' argument is supported at all)
	///   3. Value after assignment (if so)
	/// </para>
	/// </summary>
	internal static class CommandlineParser
	{
		/// <summary>
		/// Processes <paramref name="args"/> as a string array (C# default style).
		/// <para>
		/// Each entry will be checked for containing a switch, evtl. including other parpameter and further
		/// content which will not be returned individually, but as list of
		/// <see cref="CommandlineArgument"/> acoording to below declaration (and with default settings).
		/// </para>
		/// </summary>
		/// <param name="args"></param>
		/// <param name="cmdSwitchIdentifiers">
		/// A string list containing the prefixes which identify a switch/parameter. Only the first char of each argument is checked.
		/// </param>
		/// <param name="cmdKeyValueSeparators">
		/// Key-value pairs optionally appear in the form "key=value". Permitted separator chars may be declared here.
		/// </param>
		/// <returns></returns>
		public static IEnumerable<CommandlineArgument> Parse(string[] args, string cmdSwitchIdentifiers = "/-+", string cmdKeyValueSeparators = "=")
		{
			// Each char of cmdKeyValueSeparators is a separator on its own, so "=:" splits at
			// whichever of '=' or ':' comes first.
			char[] separatorArray = cmdKeyValueSeparators.ToCharArray();
			// The counter is captured by the lambda and only advances for non-blank arguments, so
			// Index counts kept arguments, not positions in args.
			int index = 0;

			// ToList forces the query to run once here; without it every enumeration would run the
			// Select again and keep raising index.
			return args
					.Where(arg => arg.Trim() != "")

					// obtain switch and and build a new instance to remember the prefix and the rest string
					.Select(arg => new { arg, swi = (cmdSwitchIdentifiers.Contains(arg[0]) ? arg.Substring(0, 1) : "") })
					.Select(a => new { a.arg, a.swi, argWithoutSwitch = a.arg.Substring(a.swi.Length) })

					// obtain assignment position (with default/given separator from 'cmdKeyValueSeparators' param)
					.Select(a => new { a.arg, a.swi, a.argWithoutSwitch, separatorPos = a.argWithoutSwitch.IndexOfAny(separatorArray) })
					.Select(a => new { a.arg, a.swi, a.argWithoutSwitch, a.separatorPos, parts = a.separatorPos > -1 ? new[] { a.argWithoutSwitch.Substring(0, a.separatorPos), a.argWithoutSwitch.Substring(a.separatorPos + 1) } : new[] { a.argWithoutSwitch } })

					// perform the assignment (with default/given separator from 'cmdKeyValueSeparators' param)
					.Select(a => new { a.arg, a.swi, a.argWithoutSwitch, a.separatorPos, a.parts, key = a.parts[0] })
					.Select(a => new { a.arg, a.swi, a.argWithoutSwitch, a.separatorPos, a.parts, a.key, value = a.parts.Length > 1 ? a.parts[1] : "" })

					.Select(a => new CommandlineArgument { Index = index++, Switch = a.swi, Key = a.key, Value = a.value })
					.ToList();
		}
	}
}
