/*
 * Exposes a named asset as two string-keyed dictionaries, one for metadata and one for elements.
 */
using System.Collections.Generic;

namespace ObmeVia;

public interface INamedAsset
{
    Dictionary<string, string> AssetMetaData { get; }

    Dictionary<string, string> AssetElement { get; }
}
