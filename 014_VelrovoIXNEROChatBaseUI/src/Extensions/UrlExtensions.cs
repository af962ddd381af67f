/*
 * Turns plain chat text into a WPF Paragraph with clickable links. The text is scanned from left
 * to right for web, ftp and mail addresses. Each stretch of text between matches is scanned again
 * for telephone numbers, and any remaining text becomes plain runs. Clicks on web or mail links go
 * to the handler passed for navigation, and clicks on phone numbers go to the phone handler.
 */
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

using Velrovo.IXNERO.ChatBase.UI.Properties;

namespace Velrovo.IXNERO.ChatBase.UI.Extensions;

public static class UrlExtensions
{
    private static readonly Regex _urls = new(@"(?i)\b(?:(?:(?<Protocol>\w+)://|www\.|ftp\.)[-\w+&@#/%?=~_|$!:,;]*.[-\w+&@#/%?=~_|$!:,.;]*[-\w+&@#/%=~_|$]| ?([\w._%+-]+@[\w._%-]+\.[A-Z]{2,4})\b)(?-i)");
    private static readonly Regex _mail = new(@"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$");
    private static readonly Regex _protocol = new(@"(?<Protocol>\w+):\/\/");
    private static readonly Regex _telephoneNumbers = new(@"(\+?[0-9(][0-9( \-/]{2,}([0-9 ()\-/](?!\)8\)))*[0-9])");

    /// <summary>
    /// A null value gives an empty Paragraph. Text before each address is run through
    /// AddPhoneNumbers, and the matched text is then cut off, so the next search starts after the
    /// consumed part.
    /// </summary>
    public static Paragraph GetParagraph(this string value, EventHandler<RequestNavigateEventArgs> navHandler, EventHandler<RequestNavigateEventArgs> phoneHandler)
    {
        if (value == null)
        {
            return new Paragraph();
        }

        var par = new Paragraph();
        var parseString = value;

        Match m;
        while ((m = _urls.Match(parseString)).Success)
        {
            if (m.Index > 0)
            {
                par.Inlines.AddRange(AddPhoneNumbers(parseString[..m.Index], phoneHandler));
            }

            var link = new Hyperlink(new Run(m.Value));

            try
            {
                var prefix = string.Empty;
                if (_mail.IsMatch(m.Value))
                {
                    prefix = "mailto:";
                }
                else if (!_protocol.IsMatch(m.Value))
                {
                    prefix = m.Value.ToLower().StartsWith("ftp")
                        ? "ftp://"
                        : "http://";
                }

                link.NavigateUri = new Uri(prefix + m.Value);

                link.ToolTip = Resources.NavigateTo;
                link.RequestNavigate += navHandler.Invoke;

                par.Inlines.Add(link);
            }
            catch
            {
                par.Inlines.Add(new Run(m.Value));
            }

            parseString = parseString[(m.Index + m.Length)..];
        }

        par.Inlines.AddRange(AddPhoneNumbers(parseString, phoneHandler));
        return par;
    }

    /// <summary>
    /// Phone numbers are linked only while the external DialNumber delegate is set. Otherwise the
    /// whole input becomes a single Run. For example, "call +49 123 456 now" gives Run "call ", a
    /// link "+49 123 456" and Run " now".
    /// </summary>
    private static IEnumerable<Inline> AddPhoneNumbers(string stringToParse, EventHandler<RequestNavigateEventArgs> phoneHandler)
    {
        var list = new List<Inline>();
        Match m;

        while ((m = _telephoneNumbers.Match(stringToParse)).Success && UIBootstrapper.ExternalDelegates?.DialNumber != null)
        {
            if (m.Index > 0)
            {
                list.Add(new Run(stringToParse[..m.Index]));
            }

            var link = new Hyperlink(new Run(m.Value))
            {
                TextDecorations = null, TargetName = m.Value
            };

            link.ToolTip = string.Format(Resources.ClickToCall, m.Value);
            link.NavigateUri = new Uri($"tel:{HttpUtility.UrlEncode(m.Value)}%20");
            link.RequestNavigate += phoneHandler.Invoke;

            list.Add(link);

            stringToParse = stringToParse[(m.Index + m.Length)..];
        }

        // The trailing Run is always added, even when it is empty.
        list.Add(new Run(stringToParse));
        return list;
    }
}
