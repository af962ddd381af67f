/*
 * Converts objects to and from XML text with XmlSerializer, and re-indents existing XML. The file
 * methods only read or write whole files and hand off to the string methods, so both directions
 * share the same null and empty handling. Beautify works on its own: it parses the input into an
 * XmlDocument and writes it back out indented.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;

namespace Velrovo.Platform.Toolbox;

public static class XmlHelper
{
    #region Serialization

    public static string SerializeToString<T>(T value, bool beautify = true)
    {
        // A null value becomes an empty string. DeserializeFromString turns that back into
        // default(T), so null survives a round trip.
        if (value == null)
        {
            return "";
        }
        var serializer = new XmlSerializer(typeof(T));
        var settings = new XmlWriterSettings();
        settings.Encoding = Encoding.UTF8;
        settings.Indent = beautify;
        settings.OmitXmlDeclaration = false;
        var sw = new StringWriter();
        using (XmlWriter writer = XmlWriter.Create(sw, settings))
        {
            serializer.Serialize(writer, value);
        }
        // This read comes after the using block, where disposing the writer flushes the buffered
        // XML into sw.
        return sw.ToString();
    }

    public static T DeserializeFromString<T>(string xml)
    {
        // Null or empty input returns default(T), for example null for a class or 0 for int.
        if (string.IsNullOrEmpty(xml))
        {
            return default(T)!;
        }
        var serializer = new XmlSerializer(typeof(T));
        var settings = new XmlReaderSettings();
        using (var reader = XmlReader.Create(new StringReader(xml), settings))
        {
            return (T)serializer.Deserialize(reader)!;
        }
    }

    public static void SerializeToFile<T>(string filename, T value, bool beautify = true)
    {
        // A null value writes an empty file, which DeserializeFromFile reads back as default(T).
        File.WriteAllText(filename, SerializeToString(value, beautify));
    }

    public static T DeserializeFromFile<T>(string filename)
    {
        return DeserializeFromString<T>(File.ReadAllText(filename));
    }

    public static string Beautify(string xml, int indentation = 2)
    {
        string beautified = "";
        using (var mStream = new MemoryStream())
        {
            using (XmlTextWriter writer = new XmlTextWriter(mStream, Encoding.Unicode))
            {
                XmlDocument document = new XmlDocument();

                try
                {
                    // Load the XmlDocument with the XML.
                    document.LoadXml(xml);

                    writer.Formatting = Formatting.Indented;
                    // A negative indentation falls back to 2, so -1 gives two spaces per level.
                    writer.Indentation = indentation >= 0 ? indentation : 2;

                    // Write the XML into a formatting XmlTextWriter
                    document.WriteContentTo(writer);
                    // The writer is flushed before the stream is rewound; otherwise output still
                    // in its buffer would be missing from the read.
                    writer.Flush();
                    mStream.Flush();

                    // Have to rewind the MemoryStream in order to read
                    // its contents.
                    mStream.Position = 0;

                    // Read MemoryStream contents into a StreamReader.
                    StreamReader sReader = new StreamReader(mStream);

                    // Extract the text from the StreamReader.
                    beautified = sReader.ReadToEnd();
                }
                catch
                {
                }
            }
        }
        // The result stays empty if loading or writing fails, because the catch discards the
        // exception.
        return beautified;
    }
    #endregion

}
