// Replacement for the TinyCsvParser library (not served by any registry): the members the team
// service's CSV fetcher uses. Lines are split on the separator, honouring double-quoted fields
// ("a;b" stays one field, "" inside quotes is one quote); each mapped column is converted to the
// property's type with the invariant culture, and a row that fails is reported, not thrown.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using TinyCsvParser.Mapping;

namespace TinyCsvParser
{
    public class CsvParserOptions
    {
        public CsvParserOptions(bool skipHeader, char fieldsSeparator)
        {
            SkipHeader = skipHeader;
            FieldsSeparator = fieldsSeparator;
        }

        public bool SkipHeader { get; }
        public char FieldsSeparator { get; }
    }

    public class CsvParser<TEntity> where TEntity : class, new()
    {
        private readonly CsvParserOptions options;
        private readonly CsvMapping<TEntity> mapping;

        public CsvParser(CsvParserOptions options, CsvMapping<TEntity> mapping)
        {
            this.options = options;
            this.mapping = mapping;
        }

        public IEnumerable<CsvMappingResult<TEntity>> ReadFromFile(string fileName, Encoding encoding)
            => Parse(File.ReadAllLines(fileName, encoding));

        private IEnumerable<CsvMappingResult<TEntity>> Parse(IEnumerable<string> lines)
        {
            var index = 0;
            foreach (var line in lines)
            {
                var rowIndex = index++;
                if (options.SkipHeader && rowIndex == 0 || string.IsNullOrWhiteSpace(line))
                    continue;
                yield return mapping.Map(rowIndex, Tokenize(line));
            }
        }

        private string[] Tokenize(string line)
        {
            var fields = new List<string>();
            var field = new StringBuilder();
            var quoted = false;
            for (var i = 0; i < line.Length; i++)
            {
                var c = line[i];
                if (c == '"')
                {
                    if (quoted && i + 1 < line.Length && line[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else
                    {
                        quoted = !quoted;
                    }
                }
                else if (c == options.FieldsSeparator && !quoted)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else
                {
                    field.Append(c);
                }
            }
            fields.Add(field.ToString());
            return fields.ToArray();
        }
    }

    public class CsvMappingError
    {
        public string Value { get; set; }
    }

    public class CsvMappingResult<TEntity>
    {
        public int RowIndex { get; set; }
        public TEntity Result { get; set; }
        public CsvMappingError Error { get; set; }
        public bool IsValid => Error == null;
    }
}

namespace TinyCsvParser.Mapping
{
    public abstract class CsvMapping<TEntity> where TEntity : class, new()
    {
        private readonly List<(int Column, PropertyInfo Property)> properties = new List<(int, PropertyInfo)>();

        protected void MapProperty<TProperty>(int columnIndex, Expression<Func<TEntity, TProperty>> property)
        {
            var member = (property.Body as MemberExpression)?.Member as PropertyInfo
                         ?? throw new ArgumentException("Only a property can be mapped.", nameof(property));
            properties.Add((columnIndex, member));
        }

        internal CsvMappingResult<TEntity> Map(int rowIndex, string[] values)
        {
            var entity = new TEntity();
            foreach (var (column, property) in properties)
            {
                if (column >= values.Length)
                    return new CsvMappingResult<TEntity> { RowIndex = rowIndex, Error = new CsvMappingError { Value = $"Column {column} is out of range." } };
                try
                {
                    var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    object value = values[column];
                    if (type != typeof(string))
                        value = values[column].Length == 0 && type != property.PropertyType
                            ? null
                            : TypeDescriptor.GetConverter(type).ConvertFromString(null, CultureInfo.InvariantCulture, values[column]);
                    property.SetValue(entity, value);
                }
                catch (Exception)
                {
                    return new CsvMappingResult<TEntity> { RowIndex = rowIndex, Error = new CsvMappingError { Value = $"Column {column} with value '{values[column]}' cannot be converted to {property.PropertyType.Name}." } };
                }
            }
            return new CsvMappingResult<TEntity> { RowIndex = rowIndex, Result = entity };
        }
    }
}
