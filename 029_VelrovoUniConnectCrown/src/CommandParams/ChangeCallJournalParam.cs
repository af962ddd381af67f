/*
 * Builds the command body by joining each journal change's XML in list order; an empty list yields
 * an empty string.
 */
using Velrovo.UniConnect.Crown.ApiParams;

namespace Velrovo.UniConnect.Crown.CommandParams;

public class ChangeCallJournalParam:CommandParam
{
	internal override string GetCommandTagsXml() => 
		string.Concat(CallJournalChanges.Select(change=>change.GetCommandTagsXml()));

	public List<CallJournalParam> CallJournalChanges { get; set; }= [];
}
