using System.Reflection;
using System.Text.Json;
using System.Xml;
using System.Xml.Serialization;

using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.Requests;
using Velrovo.Platform.Logging;

namespace Velrovo.UniConnect.Crown.ApiObjects;

/// <summary>
/// A base class for Api Response Objects that provides functions for parsing and serialization of the response.
/// </summary>
[Serializable]
public abstract class ApiObject
{
    /// <summary>
    /// Per-type reflection results, filled lazily on first parse of each type and shared by all
    /// instances.
    /// </summary>
    private static Platform.Toolbox.Cache<Type, List<ParsingInfo>> parserCache = new();
    private static Platform.Toolbox.Cache<Type, ParsingIgnoreAttribute?> parserIgnores = new();
    /// <summary>
    /// Maps an XML tag name to a class carrying a class-level ParsingTag, so tags like "pickupCall"
    /// resolve to Call.
    /// </summary>
    private static Platform.Toolbox.Cache<string, Type> parserClasses = new();

    [NonSerialized] internal ApiRequest? ParentRequest;
    protected internal List<ApiObject> ChildObjects { get; set; } = [];

    static ApiObject()
    {
        // Build parser cache list
        var types = Velrovo.Platform.Toolbox.App.Assemblies.Current.Asm.GetTypes();
        if (types?.Length > 0)
        {
            foreach (var type in types)
            {
                // Only class-level ParsingTag attributes register here; property-level tags are
                // read later per type.
                var parserAttribute = type.GetCustomAttribute(typeof(ParsingTagAttribute));
                if (parserAttribute != null)
                {
                    var pAttribute = parserAttribute as ParsingTagAttribute;
                    // If two classes carry the same tag, the one enumerated last wins.
                    parserClasses.AddOrUpdate(pAttribute.TagName, type);
                }
            }
        }
    }
    
    protected ApiObject()
    {
    }

    /// <summary>
    /// This function does NOT do a union! It is the same as AddRange because the current implementation
    /// of UniConnect should ALWAYS return all information in all calls. Override for more complex objects
    /// to merge data into Lists of same objects (when they are returned at least twice because repeated)
    /// </summary>
    /// <param name="other"></param>
    protected internal virtual void UnionWith(ApiObject other)
    {
        ChildObjects.AddRange(other.ChildObjects);
    }
    
    /// <summary>
    /// Only the first character of the delimiter is used, and blank pieces are skipped, so "1  2 "
    /// gives [1, 2].
    /// </summary>
    protected void ParseList<T>(string innerText, List<T> into, string delimiter)
    {
        var lines= innerText.Split(delimiter[0]).Where((s)=> {return !string.IsNullOrWhiteSpace(s);});
        foreach (var item in lines)
        {
            // Convert.ChangeType throws on non-numeric text for int or long lists, which surfaces
            // as the wrapped InvalidOperationException below.
            into.Add((T)Convert.ChangeType(item,typeof(T)));
        }
    }
    
    protected internal virtual ApiObject ParseXml(XmlNode xmlNode)
    {
        if (!xmlNode.HasChildNodes)
        {
            // Unknown format or format with no child nodes. Just out and exit.
            return this;
        }

        ParsingIgnoreAttribute? currentIgnores = null;
        
        // A type without the attribute is never stored, so the lookup below simply yields null for
        // it on every parse.
        if (!parserIgnores.Exists(this.GetType()))
        {
            var attribute = GetType().GetCustomAttribute(typeof(ParsingIgnoreAttribute), true);
            if (attribute != null)
            {
                currentIgnores = (ParsingIgnoreAttribute)attribute;
                parserIgnores.AddOrUpdate(GetType(), currentIgnores);
            }
        }

        if (currentIgnores == null)
        {
            parserIgnores.TryGet(this.GetType(), out currentIgnores);
        }
        
        // Make a list of all nodes we will use. 
        // If the ParsingIgnoreAttribute is set on the class, ignoring some XML nodes, we will not
        // try to parse those nodes. If this node contains complex objects (other nodes), we will still
        // try to decode those!
        
        List<XmlNode> remaining = new();
        foreach (XmlNode node in xmlNode.ChildNodes)
        {
            // Ignored tags are dropped only from the leftover pass; a property tagged with the
            // same name would still be filled.
            if(currentIgnores == null || !currentIgnores.IgnoredTags.Contains(node.Name))
            {
                remaining.Add(node);
            }
        }
        
        List<ParsingInfo>? parsingInfos;
        if (!parserCache.TryGet(this.GetType(), out parsingInfos))
        {
            parsingInfos = new();
            foreach (var prop in GetType().GetProperties())
            {
                var attribute = prop.GetCustomAttribute(typeof(ParsingTagAttribute), false);
                if (attribute != null)
                {
                    ParsingInfo info = new()
                    {
                        Property = prop,
                        ParsingAttribute = (ParsingTagAttribute)attribute
                    };
                    parsingInfos.Add(info);
                }
            }
            parserCache.AddOrUpdate(GetType(), parsingInfos);
        }

        foreach (var inf in parsingInfos)
        {
            try
            {
                bool handled = true;
                // The indexer returns only the first child with this name; later repeats are
                // handled solely through the leftover pass or Repeatable.
                var node = xmlNode[inf.ParsingAttribute.TagName];
                if (null != node)
                {
                    var pi = inf.Property;
                    if (pi.PropertyType == typeof(string))
                    {
                        pi.SetValue(this, node.InnerText);
                    }
                    else if (pi.PropertyType == typeof(bool) || pi.PropertyType == typeof(bool?))
                    {
                        // bool.Parse accepts only "true" or "false" in any case, with surrounding
                        // whitespace; "1" or an empty tag throws.
                        pi.SetValue(this, bool.Parse(node.InnerText));
                    }
                    else if (pi.PropertyType == typeof(int) || pi.PropertyType == typeof(int?))
                    {
                        pi.SetValue(this, int.Parse(node.InnerText));
                    }
                    else if (pi.PropertyType == typeof(long) || pi.PropertyType == typeof(long?))
                    {
                        pi.SetValue(this, long.Parse(node.InnerText));
                    }
                    else if (pi.PropertyType == typeof(List<string>))
                    {
                        // Items are appended to the existing list instance, so the property must
                        // be non-null and parsing twice duplicates entries.
                        ParseList<string>(node.InnerText, (List<string>)pi.GetValue(this), inf.ParsingAttribute.ListDelimiter);
                    }
                    else if (pi.PropertyType == typeof(List<int>))
                    {
                        ParseList<int>(node.InnerText, (List<int>)pi.GetValue(this), inf.ParsingAttribute.ListDelimiter);
                    }
                    else if (pi.PropertyType == typeof(List<long>))
                    {
                        ParseList<long>(node.InnerText, (List<long>)pi.GetValue(this), inf.ParsingAttribute.ListDelimiter);
                    }
                    else
                    {
                        // If no class matches the tag, the node stays in remaining and is retried
                        // in the leftover pass, where it fails again silently.
                        handled = TryParseComplexObject(node, pi);
                    }

                    // when we even know how to parse this, remove it from the remaining list
                    if (handled && remaining.Contains(node))
                    {
                        if (inf.ParsingAttribute.Repeatable)
                        {
                            // Repeatable drops every sibling of the same name, so repeated tags
                            // after the first are never parsed at all.
                            remaining.RemoveAll((n) => n.Name == node.Name);
                        }
                        else
                        {
                            remaining.Remove(node);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any parse or conversion failure aborts the whole object, naming the tag,
                // property and type.
                throw new InvalidOperationException($"{GetType().Name}: Failed to parse xml node \"{inf.ParsingAttribute.TagName}\" into \"{inf.Property.Name}\" ({inf.Property.PropertyType.Name}).", e);
            }
        }

        // still unhandled data nodes, try all of them in here!
        if (remaining.Count > 0)
        {
            // Unmapped nodes that resolve to a class still become ChildObjects, which list classes
            // then collect by type.
            foreach (var node in remaining)
            {
                // storing it on parent doesn't make sense, there is no target property
                // but tryparsecomplex also adds it to Children, so we are fine!
                TryParseComplexObject(node);
            }
        }

        return this;
    }

    private string ObjectNameForNode(XmlNode node)
    {
        // Tag "pickupCall" maps to type name "...ApiObjects.PickupCall"; an empty tag name would
        // throw here.
        return $"Velrovo.UniConnect.Crown.ApiObjects.{char.ToUpperInvariant(node.Name[0])}{node.Name.Substring(1)}";
    }

    protected bool TryParseComplexObject(XmlNode node, PropertyInfo assignTo = null)
    {
        // Registered tag classes take precedence over the naming convention.
        var result = parserClasses.Get(node.Name);
        if(result == null)
        {
            // no override, get from Velrovo.UniConnect.Crown.ApiObjects and create first letter uppercase.
            result = Platform.Toolbox.App.Assemblies.Current.Asm.GetType(ObjectNameForNode(node));
        }
            
        if(result != null)
        {
            // Allow Type-Extender to override the class behaviour
            result = ParentRequest?.TypeExtender.GetTypeToUseFor(result) ?? result;
            
            // The resolved type must derive from ApiObject and have a public parameterless
            // constructor, or this throws.
            var complex = (ApiObject)Activator.CreateInstance(result);
            complex.ParentRequest = ParentRequest;
                
            complex.ParseXml(node);

            if (assignTo != null)
            {
                // The property type must accept the created type, otherwise SetValue throws and
                // the outer catch wraps it.
                assignTo.SetValue(this, complex);
            }
                
            // Children are kept even when assigned to a property, so a parent's ChildObjects holds
            // every nested object.
            ChildObjects.Add(complex);

            return true;
        }
        
        return false;
    }
}
