using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Crown.CommandParams;
using Velrovo.UniConnect.Crown.Requests;
using Velrovo.UniConnect.Logging;
using static Velrovo.IXNERO.Resources.Const;

namespace Velrovo.IXNERO.BusinessLayer.Crown;

/// <summary>
/// The logged-in person's immediate call forwarding on the phone-system server (all the person's
/// routes). The forwarding-off code of the settings, given as the number, switches forwarding
/// off.
/// </summary>
public sealed class CrownForwarding : ISetForward
{
    private readonly CrownLists lists;

    public CrownForwarding(CrownLists lists)
    {
        this.lists = lists;
    }

    public void ForwardPerson(string Number)
    {
        var offCode = Settings.Instance.GetString(SettingNames.FORWARDING_OFF_CODE, "");
        if (string.IsNullOrWhiteSpace(Number) || (!string.IsNullOrEmpty(offCode) && Number.Trim() == offCode))
        {
            ResetForward();
            return;
        }
        Log.Info($"Forwarding person: number=\"{Number}\";", tag: Tag.Crown);
        lists.SendOk(new SetForwardRequest(new SetForwardParam
        {
            PersonId = lists.PersonId,
            ForwardType = ForwardType.Immediate,
            TargetType = ForwardTargetType.Number,
            TargetNumber = Number.Trim(),
        }));
    }

    public void ResetForward()
    {
        Log.Info("Resetting forwarding.", tag: Tag.Crown);
        lists.SendOk(new SetForwardRequest(new SetForwardParam
        {
            PersonId = lists.PersonId,
            ForwardType = ForwardType.Immediate,
            TargetType = ForwardTargetType.Off,
        }));
    }
}
