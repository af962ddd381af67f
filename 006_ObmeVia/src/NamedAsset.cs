/*
 * Holds an asset as two string-to-string dictionaries, one for metadata and one for elements.
 */
using System.Collections.Generic;

namespace ObmeVia
{
    public class NamedAsset : INamedAsset
    {
        public Dictionary<string, string> AssetMetaData { get; internal set; }
        public Dictionary<string, string> AssetElement { get; internal set; }
    }
}
