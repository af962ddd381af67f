/*
 * Parses delimited text once, at construction, into rows of string fields, and stores any failure
 * in ParsingError instead of throwing. Carriage returns are dropped and blank lines skipped. Each
 * line is scanned with a quoting flag, so delimiters inside double quotes stay in the field. The
 * first row then becomes ColumnNames, or names Column0, Column1 and so on are generated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace Velrovo.Platform.Toolbox
{
	public class CsvParser
	{
		public string[] ColumnNames { get; private set; }
		public List<string[]> ParsedData { get; private set; }
		public string[] this[int index] { get { return ParsedData[index]; } }
		public Exception ParsingError { get; private set; }
		public bool IsParsingOk { get { return ParsingError == null; } }
		public long CsvHash { get; private set; }
		public string RawData { get; }

		public CsvParser(string csvData, bool firstLineHasColumnNames = false, char fieldDelimiter = ';')
		{
			RawData = csvData;

			// cache csv hash code (string etc. might be deleted from caller)
			CsvHash = RawData.GetHash();
			this.fieldDelimiter = fieldDelimiter;
			this.firstLineHasColumnNames = firstLineHasColumnNames;
			Parse();
		}


		private static readonly char lineDelimiter = '\n';
		private readonly char fieldDelimiter;
		private readonly bool firstLineHasColumnNames;

		private void Parse()
		{
			int columnCount = -1;
			int line = 0;

			try
			{
				var lines = RawData.Replace("\r", "").Split(lineDelimiter);
				ParsedData = new List<string[]>(lines.Length);

				// check if csv data string contains nonempty lines at all
				if (!lines.Any(l => !string.IsNullOrWhiteSpace(l)))
				{
					// With only blank input, ParsedData stays an empty list, ColumnNames is empty
					// and no error is recorded.
					ColumnNames = new string[0];
					return;
				}

				foreach (var lineRaw in lines.Where(l => !string.IsNullOrWhiteSpace(l)))
				{
					line++;
					var items = new List<string>();
					var quoting = false;
					var item = new StringBuilder();

					for (int i = 0; i < lineRaw.Length; i++)
					{
						char c = lineRaw[i];
						char next = i < (lineRaw.Length - 1) ? lineRaw[i + 1] : '\0';
						if (!quoting && c == fieldDelimiter)
						{
							items.Add(item.ToString());
							item = new StringBuilder();
						}
						else if (c == '"')
						{
							if (quoting)
							{
								// Inside quotes, a doubled quote emits one literal quote, and a
								// single quote closes the quoted section.
								if (next == '"')
								{
									item.Append(next);
									i++;
								}
								else
								{
									quoting = false;
								}
							}
							else
							{
								// Outside quotes, a quote pair is skipped as an empty quoted span,
								// so a field written as two quotes yields an empty string.
								quoting = next != '"';
								if (!quoting)
									i++;
							}
						}
						else
						{
							item.Append(c);
						}
					}

					items.Add(item.ToString());

					// The first nonblank line fixes the field count; with 3 there, a later line
					// with 2 fields throws and parsing stops.
					if (columnCount == -1)
						columnCount = items.Count;
					else if (items.Count != columnCount)
						throw new Exception($"Csv defined {columnCount} columns, but line {line} has {items.Count} columns.");

					ParsedData.Add(items.ToArray());
				}

				// if someting as parserd - check if the first line declares column names
				if (ParsedData.Count > 0)
				{
					if (firstLineHasColumnNames)
					{
						ColumnNames = ParsedData.First();
						ParsedData.RemoveAt(0);
					}
					else
					{
						int maxItems = ParsedData.First().Length;
						ColumnNames = new string[maxItems];
						for (int i = 0; i < maxItems; ColumnNames[i] = $"Column{i++}") ;
					}
				}
			}
			catch (Exception ex)
			{
				// The line number counts nonblank lines from 1; rows parsed before the failure
				// stay in ParsedData and ColumnNames stays null.
				ParsingError = new Exception($"Parsing error in line {line}.", ex);
			}
		}
	}
}
