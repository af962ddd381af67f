using System.Windows.Media.Imaging;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Extensions;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Properties;

namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.Utilities;

public static class ResourceUtility
{
    /// <summary>
    /// The emoji picture resources with the Unicode text each one stands for, in the order the
    /// emoticon mapping of RichTextExtensions lists them.
    /// </summary>
    private static readonly (string Code, string Name)[] _emojis =
    [
        ("🙂", "SmileyHappy"), ("🙁", "SmileyUnhappy"), ("😉", "SmileyWink"), ("😀", "SmileyLough1"),
        ("😛", "SmileyTongue1"), ("😝", "SmileyTongue2"), ("😮", "SmileyShock"), ("😖", "SmileySnief"),
        ("😠", "SmileyAngry"), ("😡", "SmileyAnger"), ("😐", "SmileyNeutral1"), ("🤐", "SmileyDontTalk"),
        ("😊", "SmileyAshamed"), ("😙", "SmileyKiss"), ("😺", "Cat"), ("😪", "SmileyIamBetter"),
        ("😧", "SmileyRollEye"), ("😁", "SmileyBigGrin"), ("😜", "SmileySilly"), ("🤓", "SmileyNerd"),
        ("😎", "SmileyCool"), ("𰀂", "SmileyBigEyes"), ("😈", "SmileyDevil"), ("😇", "SmileyAngel"),
        ("𰀃", "SmileyHeart"), ("❤", "Heart"), ("😔", "SmileyLookDown"), ("😶", "SmileyNeutral"),
        ("😢", "SmileyCry1"), ("😂", "SmileyLoughingTears"), ("😭", "SmileyCry"), ("😆", "SmileyLough2"),
        ("😬", "SmileyRage"), ("😑", "SmileyNeutral2"), ("𰀄", "SmileyShout"), ("😒", "SmileyConcenrated"),
        ("𰀅", "SmileyEvil"), ("🌟", "SmileyStar"), ("𰀆", "SmileyDontListen"), ("💡", "SmileyIdea"),
        ("🤷", "SmileyQuestion"), ("🖐", "SmileyHiFive"), ("😄", "SmileyFriendly"), ("😃", "SmileyGrin"),
        ("🤦", "SmileyFacePalm"), ("😩", "SmileyTired"), ("🤔", "SmileyThink2"), ("🤢", "SmileySick"),
        ("🤣", "SmileyRofl"), ("𰀇", "SmileyHiHi"), ("😱", "SmileyOMG"), ("𰀈", "SmileyCantLook"),
        ("😳", "SmileyLook"), ("😕", "SmileyHmm"), ("𰀉", "SmileyStench"), ("😴", "SmileySleep"),
        ("🙋", "SmileyHi"), ("🙏", "SmileyPray"), ("😓", "SmileyWipeSweat"), ("😨", "SmileyNoNo"),
        ("🤗", "SmileyHug"), ("𰀊", "SmileyThink1"), ("😲", "SmileyOo"), ("𰀋", "SmileyThumbsUp"),
        ("👍", "SmileyOneThumb"), ("🙌", "SmileyFistHigh"), ("🤕", "SmileyOuch"), ("😅", "SmileySweat"),
        ("🙄", "SmileyBored"), ("𰀌", "SmileyUps"), ("𰀍", "SmileyOld"), ("𰀎", "SmileyNinja"),
        ("🤘", "SmileyRocker"), ("🎩", "SmileyBeard"), ("😍", "SmileyLove"), ("𰀏", "SmileyHorny"),
        ("💋", "SmileyKisses"), ("🌹", "SmileyRose"), ("💔", "SmileyLittleHeart"), ("👶", "SmileyBaby"),
        ("𰀁", "SmileyHeadBang"),
    ];

    /// <summary>
    /// Every emoji picture with its Unicode code and resource name, for the emoji drawer.
    /// </summary>
    public static IEnumerable<(BitmapImage emojiBitmap, string emojiCode, string emojiName)> GetAllEmojiResourceWithCode()
    {
        foreach (var (code, name) in _emojis)
        {
            var bitmap = (System.Drawing.Bitmap)Resources.ResourceManager.GetObject(name, Resources.Culture);
            yield return (bitmap.ToBitmapImageOptimized(), code, name);
        }
    }
}
