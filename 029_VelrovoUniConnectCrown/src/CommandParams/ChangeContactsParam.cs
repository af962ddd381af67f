using Velrovo.UniConnect.Crown.ApiParams;

namespace Velrovo.UniConnect.Crown.CommandParams;

/// <summary>
///  <b>Command</b>
/// <para>Modify a set of contacts.</para>
/// </summary>
public class ChangeContactsParam : CommandParam
{
	/// <summary>
	/// Joins each contact change's tags in list order, with no separator. An empty list yields an
	/// empty string, and a null list throws.
	/// </summary>
	internal override string GetCommandTagsXml() => string.Concat(ContactChanges.Select(change=>change.GetCommandTagsXml()));

	/// <inheritdoc cref="ContactChangeParam"/>
	/// <seealso cref="ContactChangeParam"/>
	public List<ContactChangeParam> ContactChanges { get; set; } = [];
}
