using Velrovo.Platform.Data;

namespace Velrovo.IXNERO.ChatBase.Data.Entities.Abstract;

/// <summary>
/// Row shape of one key/value setting of the chat store.
/// </summary>
public interface IChatSettingDataHolder : IDataHolder
{
    string Key { get; set; }
    string Value { get; set; }
}
