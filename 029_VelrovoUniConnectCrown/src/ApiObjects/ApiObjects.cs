/*
 * Declares the attributes that tie XML tag names to API classes and properties, a pairing of a
 * reflected property with its tag, a container that exposes its children, and a container that
 * gathers repeated dial-plan elements from sibling nodes.
 */
using Velrovo.Platform.Toolbox;
using System.Xml;

namespace Velrovo.UniConnect.Crown.ApiObjects
{
    #region ParsingIgnore

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class ParsingIgnoreAttribute : Attribute
    {
        public List<string> IgnoredTags { get; private set; } = new List<string>();
        /// <summary>
        /// Passes the array and its length to the toolbox Validate checks, then copies the tags
        /// into IgnoredTags.
        /// </summary>
        public ParsingIgnoreAttribute(params string[] ignoredTags)
        {
            Validate.IsNotNull(nameof(ignoredTags), ignoredTags);
            Validate.IsGreaterThanZero(nameof(ignoredTags), ignoredTags.Length);
            IgnoredTags.AddRange(ignoredTags);
        }
    }

    #endregion ParsingIgnore

    #region ParsingTag

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public class ParsingTagAttribute : Attribute
    {
        public string TagName { get; set; }
        public string ListDelimiter { get; set; }
        public bool Repeatable { get; set; }

        /// <summary>
        /// In these files only Route.TimedDialPlans sets Repeatable to true; every other tag keeps
        /// the defaults.
        /// </summary>
        public ParsingTagAttribute(string tagName, string listDelimiter = " ", bool repeatable = false)
        {
            TagName = tagName;
            ListDelimiter = listDelimiter;
            Repeatable = repeatable;
        }
    }

    #endregion ParsingTag

    #region ParsingInfo

    class ParsingInfo
    {
        public System.Reflection.PropertyInfo Property;
        public ParsingTagAttribute ParsingAttribute;

        /// <summary>
        /// Both fields must be set before this is called; a string property Name tagged name prints
        /// ParsingInfo: &lt;name&gt; -&gt; String Name.
        /// </summary>
        public override string ToString()
        {
            return $"{GetType().Name}: <{ParsingAttribute.TagName}> -> {Property.PropertyType.Name} {Property.Name}";
        }
    }

    #endregion ParsingInfo

    #region list objects

    public class ObjectList : ApiObject
    {
        #region public members

        public List<ApiObject> Objects => ChildObjects;

        #endregion public members
    }

    #endregion list objects

    public class TimedDialplans : ApiObject
    {
        #region Members

        public List<TimedDialPlan> Plans { get; set; } = [];
        #endregion

        #region Methods

        /// <summary>
        /// Skips the base parse and reads every child of the parent whose name matches xmlNode's,
        /// xmlNode included. Three sibling timedDialplans elements give three plans, and a node
        /// with no parent gives none.
        /// </summary>
        protected internal override ApiObject ParseXml(XmlNode xmlNode)
        {
            if (xmlNode.ParentNode != null)
            {
                foreach (XmlNode subNode in xmlNode.ParentNode.ChildNodes)
                {
                    if (subNode.Name == xmlNode.Name)
                    {
                        Plans.Add((TimedDialPlan)new TimedDialPlan().ParseXml(subNode));
                    }
                }
            }
            ChildObjects.AddRange(Plans);
            return this;
        }
        #endregion
    }
}
