/*
 * Sanitizes and rewrites WPF FlowDocument content. RemoveNonSendable keeps only paragraphs and a
 * small set of inline kinds, then passes each paragraph through ResolveSpans and AddSmileys.
 * ResolveSpans flattens nested Spans into their leaf inlines. AddSmileys merges adjacent Runs and
 * hands each Run to AddString. AddString runs PrepareTelephoneNumbers on the text, then splits it
 * around each match of the _emojis regex; every match becomes an image inside an InlineUIContainer
 * whose Tag holds the Unicode form from GetUniCode. ResolveSpans and both AddSmileys overloads
 * build their output in a new FlowDocument rather than editing their input in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Properties;
using Brushes = System.Windows.Media.Brushes;

namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.Extensions
{
    public static class RichTextExtensions
    {
        /// <summary>
        /// Rewrites doc in place. Every block that is not a Paragraph, such as a list, table or
        /// section, is dropped, because only paragraphs are collected before the blocks are
        /// cleared. Each kept paragraph is rebuilt from its allowed inlines, then flattened and
        /// converted to smiley images.
        /// </summary>
        public static void RemoveNonSendable(this FlowDocument doc)
        {
            var sanitizedBlocks = new List<Block>();
            // The ToList snapshots the paragraphs before any inline is moved and before doc.Blocks
            // is cleared further down, so the loop never enumerates a collection that is changing.
            foreach (var originalParagraph in doc.Blocks.Where(x => x is Paragraph).ToList())
            {
                var saneBlock = new Paragraph();
                // Hyperlink derives from Span, so the Span test already admits it, and
                // ResolveSpans later unwraps it like any other Span, keeping its child inlines.
                // The Tag test keeps anything that carries a Tag, such as the InlineUIContainer
                // emoticons made by AddString, so those survive being sanitized again. Other
                // untagged inlines are discarded.
                saneBlock.Inlines.AddRange(((Paragraph)originalParagraph).Inlines.Where(x =>
                    x is Run || x is LineBreak || x is Hyperlink || x is Span || x.Tag != null)
                    .ToList());
                // The order matters. Flattening first means that Runs which sat inside different
                // Spans become siblings, so AddSmileys can merge them before matching emoticons.
                saneBlock = saneBlock.ResolveSpans().AddSmileys();
                sanitizedBlocks.Add(saneBlock);
            }

            // The old blocks are cleared only after every sanitized paragraph has been built, so
            // the source inlines stay readable for the whole loop.
            doc.Blocks.Clear();
            doc.Blocks.AddRange(sanitizedBlocks);
        }

        /// <summary>
        /// Reads only the first Paragraph of doc and ignores any later ones. First throws
        /// InvalidOperationException when doc holds no Paragraph. Runs are split into text and
        /// emoticon images by AddString, which appends at the end of newDocument. Every other
        /// inline is moved into the new paragraph as it is.
        /// </summary>
        public static FlowDocument AddSmileys(this FlowDocument doc)
        {
            var newDocument = new FlowDocument();

            // The ToList takes a snapshot, so moving inlines into the new paragraph does not
            // disturb the loop.
            var inlines =
                ((Paragraph)doc.Blocks.First(x => x is Paragraph)).Inlines.ToList();
            var paragraph = new Paragraph();
            newDocument.Blocks.Add(paragraph);

            foreach (var inline in inlines)
            {
                if (inline is Run run)
                {
                    newDocument.AddString(run);
                }
                else
                {
                    paragraph.Inlines.Add(inline);
                }
            }

            return newDocument;
        }

        /// <summary>
        /// Rewrites URL-encoded telephone links into decoded text. Example: for "call
        /// tel:123%20456%20 now", begin is 4, stop is 21 and end is 18. The substring "123%20456"
        /// decodes to "123 456", giving decodedText "call123 456". The text becomes " now", which
        /// holds no "tel:", so the result is "call123 456 now". The " tel:" prefix and the final
        /// "%20" are removed.
        /// </summary>
        public static string PrepareTelephoneNumbers(this string text)
        {
            string decodedText = string.Empty;
            // Loops only while both "tel:" and "%20" remain anywhere in the text; each pass moves
            // one decoded number into decodedText and cuts the processed part off the front of text.
            while (text.Contains("tel:") && text.Contains("%20"))
            {
                try
                {
                    // This searches for " tel:" with a leading space, while the loop condition
                    // tests "tel:" without one. Only the part before the space is copied into
                    // decodedText.
                    var begin = text.IndexOf(" tel:", StringComparison.Ordinal);
                    // The number ends at the last "%20" before the next plain space (or the text
                    // end); the span between "tel:" (5 chars with the space) and that marker is
                    // URL-decoded.
                    var stop = text.IndexOf(' ', begin + 1);
                    var end = text.LastIndexOf("%20", stop < 0 ? text.Length - 1 : stop - 1, StringComparison.Ordinal);
                    var toDecode = HttpUtility.UrlDecode(text.Substring(begin + 5, end - begin - 5));
                    decodedText += text.Substring(0, begin) + toDecode;
                    // Skips the "%20" marker, so the text right after it is kept.
                    text = text[(end + 3)..];
                }
                catch
                {
                    // If any index arithmetic or the decode throws, everything up to and including
                    // the first " tel:" is copied as it is. The loop then continues on the text
                    // after it.
                    decodedText += text.Substring(0, text.IndexOf(" tel:", StringComparison.Ordinal) + 5);
                    text = text[(text.IndexOf(" tel:", StringComparison.Ordinal) + 5)..];
                }
            }

            // Whatever follows the last processed number, or the whole input when it has no "tel:"
            // and "%20" pair, is appended unchanged.
            decodedText += text;
            return decodedText;
        }

        /// <summary>
        /// The lookbehind (?&lt;=\A| ) covers only the first group, which holds the ASCII and
        /// #word# shortcuts. Those match only at the start of the text or after a space, so "a:)"
        /// is not matched but "a :)" is. The Unicode emoji after that group are top-level
        /// alternatives, so they match anywhere. Inside the group, (?&lt;!\()&lt;3 keeps the
        /// "&lt;3" in "(&lt;3)" from matching alone, so "(&lt;3)" matches as a whole. Note that
        /// ":O" and ":-O" are not in the character class, although GetSmiley has cases for them.
        /// </summary>
        private static readonly Regex _emojis = new Regex(@"(?<=\A| )(#smile#|#grin#|#facepalm#|#tired#|#think#|#sick#|#rofl#|#giggle#|#OMG#|#doh#|#look#|#hmm#|#puke#|#smell#|#zzz#|#hi#|#pray#|#phew#|#no#|#hug#|#idea#|#oO#|#thumbsup#|#thumb#|#cheer#|#ouch#|#sweat#|#rolleye#|#sorry#|#wait#|#ninja#|\\m\/|#beard#|#love#|#horny#|#kisses#|@->|#heart#|#baby#|#headbang#|\(<3\)|[3oO]:-?\)|:-?([)(DpPosS[|Xx$*@6]|3\))|;-?[)oODP]|8[)|]|B\)|\|[()]|:[´_]\(|:´D|X[D(|]|>[oO|D]|\*\)|\|[oO]\||#[!?5]#|(?<!\()<3)|🙂|🙁|😉|😀|😛|😝|😮|😖|😠|😡|😐|🤐|😊|😙|😺|😪|😧|😁|😜|🤓|😎|😈|😇|❤|😔|😢|😂|😭|😆|😬|😑|💡|🤷|🖐|😄|😃|🤦|😩|🤔|🤢|🤣|😱|😳|😴|🙋|🙏|😓|🤗|😲|👍|🙌|🤕|🙄|🤘|😍|🌹|👶|😶|😕|😒|😨|😅|🎩|💋|💔|🌟|𰀁|𰀂|𰀃|𰀄|𰀅|𰀆|𰀇|𰀈|𰀉|𰀊|𰀋|𰀌|𰀍|𰀎|𰀏");

        /// <summary>
        /// Returns a new paragraph, owned by a new FlowDocument, in which every Span at any depth
        /// has been replaced by its leaf inlines, in document order. The Span wrappers themselves
        /// are not carried over.
        /// </summary>
        public static Paragraph ResolveSpans(this Paragraph paragraph)
        {
            var newDocument = new FlowDocument();
            var newParagraph = new Paragraph();
            newDocument.Blocks.Add(newParagraph);
            var inline = paragraph.Inlines.FirstInline;
            while (inline != null)
            {
                // NextInline is read before the current inline is added to the new paragraph. The
                // walk therefore does not rely on the inline's sibling links after it has been
                // moved.
                var nextInline = inline.NextInline;
                if (inline is Span span)
                {
                    newParagraph.Inlines.AddRange(SpansToRuns(span));
                }
                else
                {
                    newParagraph.Inlines.Add(inline);
                }

                inline = nextInline;
            }

            // The caller receives the paragraph itself, still attached to newDocument.
            // RemoveNonSendable then adds it to its own document.
            return (Paragraph)newDocument.Blocks.FirstBlock;
        }

        /// <summary>
        /// Walks the paragraph and folds each chain of adjacent Runs into the last Run of the
        /// chain. Example: Runs "a ", ":" and ")" become one Run with the text "a :)". Each
        /// surviving Run is passed to AddString, and every other inline is moved over unchanged.
        /// </summary>
        public static Paragraph AddSmileys(this Paragraph paragraph)
        {
            var newDocument = new FlowDocument();
            var newParagraph = new Paragraph();
            newDocument.Blocks.Add(newParagraph);
            var inline = paragraph.Inlines.FirstInline;
            while (inline != null)
            {
                // The earlier Run's text is prepended to the next Run's text, and the earlier Run
                // is never added to the output. Staying on run2 lets a third adjacent Run merge
                // again. PrepareTelephoneNumbers runs on both parts here and again inside
                // AddString.
                if (inline is Run run1 && inline.NextInline is Run run2)
                {
                    run2.Text = PrepareTelephoneNumbers(run1.Text) + PrepareTelephoneNumbers(run2.Text);
                    inline = run2;
                    continue;
                }

                if (inline != null)
                {
                    var nextInline = inline.NextInline;
                    if (inline is Run run)
                    {
                        // AddString appends at the end of newDocument, whose only block is
                        // newParagraph. Text and images therefore land in the same paragraph as
                        // the non-Run inlines, in their original order.
                        newDocument.AddString(run);
                    }
                    else
                    {
                        newParagraph.Inlines.Add(inline);
                    }

                    inline = nextInline;
                }
            }

            return (Paragraph)newDocument.Blocks.FirstBlock;
        }


        /// <summary>
        /// Splits the Run's text into plain Runs and emoticon images and appends them at the end of
        /// doc. Example: for "hi :) there", the match ":)" at index 3 adds Run "hi " and an image.
        /// The text becomes " there", which has no further match, so a final Run " there" is added.
        /// The original Run's formatting is not copied.
        /// </summary>
        private static void AddString(this FlowDocument doc, Run inline)
        {
            var text = PrepareTelephoneNumbers(inline.Text);
            // The regex always runs on the text as it stands after the telephone-number rewrite.
            var emoticons = _emojis.Match(text);
            // The range is an empty one at the current end of doc. Its End.Paragraph is the target
            // for every add below, and the null-conditional skips an add when no paragraph is
            // reported there.
            var res = new TextRange(doc.ContentEnd, doc.ContentEnd);

            while (emoticons.Success)
            {
                // A match at index 0 has no preceding text, so no empty Run is created. The Runs
                // added here get explicit transparent and black brushes, but the final Run does
                // not.
                if (emoticons.Index > 0)
                {
                    res.End.Paragraph?.Inlines.Add(new Run(text.Substring(0, emoticons.Index))
                    {
                        Background = Brushes.Transparent,
                        Foreground = Brushes.Black
                    });
                }

                // GetSmiley returns null for a matched string it has no case for, and the Image is
                // still created with that Source.
                var img = new Image
                {
                    Source = GetSmiley(emoticons.Value),
                    Height = 26,
                    Width = 26,
                };
                // The Tag stores the Unicode form of the emoticon. RemoveNonSendable keeps inlines
                // by their Tag, so the emoticon survives a second sanitizing pass.
                var emoticon = new InlineUIContainer(img)
                {
                    Tag = GetUniCode(emoticons.Value)
                };
                res.End.Paragraph?.Inlines.Add(emoticon);

                // The text is cut after the match, so \A in the lookbehind now applies to the new
                // start. Example: in ":):)", the second ":)" sits at index 0 after the cut, so it
                // matches even though no space precedes it.
                text = text.Substring(emoticons.Index + emoticons.Length,
                    text.Length - (emoticons.Index + emoticons.Length));
                emoticons = _emojis.Match(text);
            }


            // The text after the last match, or the whole text when nothing matched, is always
            // appended, even when it is empty.
            res.End.Paragraph?.Inlines.Add(new Run(text));
        }

        /// <summary>
        /// Recursively collects the non-Span descendants of s in document order. Example: Span[Run
        /// "a", Span[Run "b", LineBreak]] yields Run "a", Run "b", LineBreak. NextInline is read
        /// before recursing or collecting.
        /// </summary>
        private static IEnumerable<Inline> SpansToRuns(Span s)
        {
            var flattened = new List<Inline>();
            var inline = s.Inlines.FirstInline;
            while (inline != null)
            {
                var nextInline = inline.NextInline;
                if (inline is Span span)
                {
                    flattened.AddRange(SpansToRuns(span));
                }
                else
                {
                    flattened.Add(inline);
                }

                inline = nextInline;
            }

            return flattened;
        }

        /// <summary>
        /// Maps a matched shortcut, or its Unicode counterpart, to a bundled image resource.
        /// Several strings share one image; for example ":o", ":-o", ":O", ":-O" and the Unicode
        /// open-mouth face all give SmileyShock. Any string without a case returns null.
        /// </summary>
        private static BitmapImage? GetSmiley(string emoticon)
        {
            switch (emoticon)
            {
                case ":)":
                case ":-)":
                case "🙂":
                    return Resources.SmileyHappy.ToBitmapImageOptimized();
                case ":(":
                case ":-(":
                case "🙁":
                    return Resources.SmileyUnhappy.ToBitmapImageOptimized();
                case ";)":
                case ";-)":
                case "😉":
                    return Resources.SmileyWink.ToBitmapImageOptimized();
                case ":D":
                case ":-D":
                case "😀":
                    return Resources.SmileyLough1.ToBitmapImageOptimized();
                case ":P":
                case ":-P":
                case "😛":
                    return Resources.SmileyTongue1.ToBitmapImageOptimized();
                case ":p":
                case ":-p":
                case "😝":
                    return Resources.SmileyTongue2.ToBitmapImageOptimized();
                case ":o":
                case ":-o":
                case ":O":
                case ":-O":
                case "😮":
                    return Resources.SmileyShock.ToBitmapImageOptimized();
                case ":S":
                case ":-S":
                case ":s":
                case ":-s":
                case "😖":
                    return Resources.SmileySnief.ToBitmapImageOptimized();
                case ":[":
                case ":-[":
                case "😠":
                    return Resources.SmileyAngry.ToBitmapImageOptimized();
                case ":@":
                case ":-@":
                case "😡":
                    return Resources.SmileyAnger.ToBitmapImageOptimized();
                case ":|":
                case ":-|":
                case "😐":
                    return Resources.SmileyNeutral1.ToBitmapImageOptimized();
                case ":X":
                case ":-X":
                case ":x":
                case ":-x":
                case "🤐":
                    return Resources.SmileyDontTalk.ToBitmapImageOptimized();
                case ":$":
                case ":-$":
                case "😊":
                    return Resources.SmileyAshamed.ToBitmapImageOptimized();
                case ":*":
                case ":-*":
                case "😙":
                    return Resources.SmileyKiss.ToBitmapImageOptimized();
                case ":3)":
                case ":-3)":
                case "😺":
                    return Resources.Cat.ToBitmapImageOptimized();
                case ":6":
                case ":-6":
                case "😪":
                    return Resources.SmileyIamBetter.ToBitmapImageOptimized();
                case ";o":
                case ";-o":
                case ";O":
                case ";-O":
                case "😧":
                    return Resources.SmileyRollEye.ToBitmapImageOptimized();
                case ";D":
                case ";-D":
                case "😁":
                    return Resources.SmileyBigGrin.ToBitmapImageOptimized();
                case ";P":
                case ";-P":
                case "😜":
                    return Resources.SmileySilly.ToBitmapImageOptimized();
                case "8)":
                case "🤓":
                    return Resources.SmileyNerd.ToBitmapImageOptimized();
                case "B)":
                case "😎":
                    return Resources.SmileyCool.ToBitmapImageOptimized();
                case "8|":
                case "𰀂":
                    return Resources.SmileyBigEyes.ToBitmapImageOptimized();
                case "3:)":
                case "3:-)":
                case "😈":
                    return Resources.SmileyDevil.ToBitmapImageOptimized();
                case "o:)":
                case "o:-)":
                case "O:)":
                case "O:-)":
                case "😇":
                    return Resources.SmileyAngel.ToBitmapImageOptimized();
                case "(<3)":
                case "𰀃":
                    return Resources.SmileyHeart.ToBitmapImageOptimized();
                case "<3":
                case "❤":
                    return Resources.Heart.ToBitmapImageOptimized();
                case "|)":
                case "😔":
                    return Resources.SmileyLookDown.ToBitmapImageOptimized();
                case "|(":
                case "😶":
                    return Resources.SmileyNeutral.ToBitmapImageOptimized();
                case ":´(":
                case "😢":
                    return Resources.SmileyCry1.ToBitmapImageOptimized();
                case ":´D":
                case "😂":
                    return Resources.SmileyLoughingTears.ToBitmapImageOptimized();
                case ":_(":
                case "😭":
                    return Resources.SmileyCry.ToBitmapImageOptimized();
                case "XD":
                case "😆":
                    return Resources.SmileyLough2.ToBitmapImageOptimized();
                case "X(":
                case "😬":
                    return Resources.SmileyRage.ToBitmapImageOptimized();
                case "X|":
                case "😑":
                    return Resources.SmileyNeutral2.ToBitmapImageOptimized();
                case ">o":
                case ">O":
                case "𰀄":
                    return Resources.SmileyShout.ToBitmapImageOptimized();
                case ">|":
                case "😒":
                    return Resources.SmileyConcenrated.ToBitmapImageOptimized();
                case ">D":
                case "𰀅":
                    return Resources.SmileyEvil.ToBitmapImageOptimized();
                case "*)":
                case "🌟":
                    return Resources.SmileyStar.ToBitmapImageOptimized();
                case "|o|":
                case "|O|":
                case "𰀆":
                    return Resources.SmileyDontListen.ToBitmapImageOptimized();
                case "#!#":
                case "💡":
                    return Resources.SmileyIdea.ToBitmapImageOptimized();
                case "#?#":
                case "🤷":
                    return Resources.SmileyQuestion.ToBitmapImageOptimized();
                case "#5#":
                case "🖐":
                    return Resources.SmileyHiFive.ToBitmapImageOptimized();
                case "#smile#":
                case "😄":
                    return Resources.SmileyFriendly.ToBitmapImageOptimized();
                case "#grin#":
                case "😃":
                    return Resources.SmileyGrin.ToBitmapImageOptimized();
                case "#facepalm#":
                case "🤦":
                    return Resources.SmileyFacePalm.ToBitmapImageOptimized();
                case "#tired#":
                case "😩":
                    return Resources.SmileyTired.ToBitmapImageOptimized();
                case "#think#":
                case "🤔":
                    return Resources.SmileyThink2.ToBitmapImageOptimized();
                case "#sick#":
                case "#puke#":
                case "🤢":
                    return Resources.SmileySick.ToBitmapImageOptimized();
                case "#rofl#":
                case "🤣":
                    return Resources.SmileyRofl.ToBitmapImageOptimized();
                case "#giggle#":
                case "𰀇":
                    return Resources.SmileyHiHi.ToBitmapImageOptimized();
                case "#OMG#":
                case "😱":
                    return Resources.SmileyOMG.ToBitmapImageOptimized();
                case "#doh#":
                case "𰀈":
                    return Resources.SmileyCantLook.ToBitmapImageOptimized();
                case "#look#":
                case "😳":
                    return Resources.SmileyLook.ToBitmapImageOptimized();
                case "#hmm#":
                case "😕":
                    return Resources.SmileyHmm.ToBitmapImageOptimized();
                case "#smell#":
                case "𰀉":
                    return Resources.SmileyStench.ToBitmapImageOptimized();
                case "#zzz#":
                case "😴":
                    return Resources.SmileySleep.ToBitmapImageOptimized();
                case "#hi#":
                case "🙋":
                    return Resources.SmileyHi.ToBitmapImageOptimized();
                case "#pray#":
                case "🙏":
                    return Resources.SmileyPray.ToBitmapImageOptimized();
                case "#phew#":
                case "😓":
                    return Resources.SmileyWipeSweat.ToBitmapImageOptimized();
                case "#no#":
                case "😨":
                    return Resources.SmileyNoNo.ToBitmapImageOptimized();
                case "#hug#":
                case "🤗":
                    return Resources.SmileyHug.ToBitmapImageOptimized();
                case "#idea#":
                case "𰀊":
                    return Resources.SmileyThink1.ToBitmapImageOptimized();
                case "#oO#":
                case "😲":
                    return Resources.SmileyOo.ToBitmapImageOptimized();
                case "#thumbsup#":
                case "𰀋":
                    return Resources.SmileyThumbsUp.ToBitmapImageOptimized();
                case "#thumb#":
                case "👍":
                    return Resources.SmileyOneThumb.ToBitmapImageOptimized();
                case "#cheer#":
                case "🙌":
                    return Resources.SmileyFistHigh.ToBitmapImageOptimized();
                case "#ouch#":
                case "🤕":
                    return Resources.SmileyOuch.ToBitmapImageOptimized();
                case "#sweat#":
                case "😅":
                    return Resources.SmileySweat.ToBitmapImageOptimized();
                case "#rolleye#":
                case "🙄":
                    return Resources.SmileyBored.ToBitmapImageOptimized();
                case "#sorry#":
                case "𰀌":
                    return Resources.SmileyUps.ToBitmapImageOptimized();
                case "#wait#":
                case "𰀍":
                    return Resources.SmileyOld.ToBitmapImageOptimized();
                case "#ninja#":
                case "𰀎":
                    return Resources.SmileyNinja.ToBitmapImageOptimized();
                case @"\m/":
                case "🤘":
                    return Resources.SmileyRocker.ToBitmapImageOptimized();
                case "#beard#":
                case "🎩":
                    return Resources.SmileyBeard.ToBitmapImageOptimized();
                case "#love#":
                case "😍":
                    return Resources.SmileyLove.ToBitmapImageOptimized();
                case "#horny#":
                case "𰀏":
                    return Resources.SmileyHorny.ToBitmapImageOptimized();
                case "#kisses#":
                case "💋":
                    return Resources.SmileyKisses.ToBitmapImageOptimized();
                case "@->":
                case "🌹":
                    return Resources.SmileyRose.ToBitmapImageOptimized();
                case "#heart#":
                case "💔":
                    return Resources.SmileyLittleHeart.ToBitmapImageOptimized();
                case "#baby#":
                case "👶":
                    return Resources.SmileyBaby.ToBitmapImageOptimized();
                case "#headbang#":
                case "𰀁":
                    return Resources.SmileyHeadBang.ToBitmapImageOptimized();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Maps an ASCII or #word# shortcut to the single character stored in the emoticon's Tag.
        /// For example, ":)" gives "🙂", which the regex matches and GetSmiley maps to the same
        /// SmileyHappy image. Any input without a case, including Unicode emoji matched directly,
        /// is returned as it is.
        /// </summary>
        private static string GetUniCode(string emoticon)
        {
            switch (emoticon)
            {
                case ":)":
                case ":-)":
                    return "🙂";
                case ":(":
                case ":-(":
                    return "🙁";
                case ";)":
                case ";-)":
                    return "😉";
                case ":D":
                case ":-D":
                    return "😀";
                case ":P":
                case ":-P":
                    return "😛";
                case ":p":
                case ":-p":
                    return "😝";
                case ":o":
                case ":-o":
                case ":O":
                case ":-O":
                    return "😮";
                case ":S":
                case ":-S":
                case ":s":
                case ":-s":
                    return "😖";
                case ":[":
                case ":-[":
                    return "😠";
                case ":@":
                case ":-@":
                    return "😡";
                case ":|":
                case ":-|":
                    return "😐";
                case ":X":
                case ":-X":
                case ":x":
                case ":-x":
                    return "🤐";
                case ":$":
                case ":-$":
                    return "😊";
                case ":*":
                case ":-*":
                    return "😙";
                case ":3)":
                case ":-3)":
                    return "😺";
                case ":6":
                case ":-6":
                    return "😪";
                case ";o":
                case ";-o":
                case ";O":
                case ";-O":
                    return "😧";
                case ";D":
                case ";-D":
                    return "😁";
                case ";P":
                case ";-P":
                    return "😜";
                case "8)":
                    return "🤓";
                case "B)":
                    return "😎";
                case "3:)":
                case "3:-)":
                    return "😈";
                case "o:)":
                case "o:-)":
                case "O:)":
                case "O:-)":
                    return "😇";
                case "<3":
                    return "❤";
                case "|)":
                    return "😔";
                case ":´(":
                    return "😢";
                case ":´D":
                    return "😂";
                case ":_(":
                    return "😭";
                case "XD":
                    return "😆";
                case "X(":
                    return "😬";
                case "X|":
                    return "😑";
                case "#!#":
                    return "💡";
                case "#?#":
                    return "🤷";
                case "#5#":
                    return "🖐";
                case "#smile#":
                    return "😄";
                case "#grin#":
                    return "😃";
                case "#facepalm#":
                    return "🤦";
                case "#tired#":
                    return "😩";
                case "#think#":
                    return "🤔";
                case "#sick#":
                case "#puke#":
                    return "🤢";
                case "#rofl#":
                    return "🤣";
                case "#OMG#":
                    return "😱";
                case "#look#":
                    return "😳";
                case "#zzz#":
                    return "😴";
                case "#hi#":
                    return "🙋";
                case "#pray#":
                    return "🙏";
                case "#phew#":
                    return "😓";
                case "#hug#":
                    return "🤗";
                case "#oO#":
                    return "😲";
                case "#thumb#":
                    return "👍";
                case "#cheer#":
                    return "🙌";
                case "#ouch#":
                    return "🤕";
                case "#rolleye#":
                    return "🙄";
                case @"\m/":
                    return "🤘";
                case "#love#":
                    return "😍";
                case "@->":
                    return "🌹";
                case "#baby#":
                    return "👶";
                case "|(":
                    return "😶";
                case "#hmm#":
                    return "😕";
                case ">|":
                    return "😒";
                case "#no#":
                    return "😨";
                case "#sweat#":
                    return "😅";
                case "#beard#":
                    return "🎩";
                case "#kisses#":
                    return "💋";
                case "#heart#":
                    return "💔";
                case "*)":
                    return "🌟";
                case "#headbang#":
                    return "𰀁";
                case "8|":
                    return "𰀂";
                case "(<3)":
                    return "𰀃";
                case ">o":
                case ">O":
                    return "𰀄";
                case ">D":
                    return "𰀅";
                case "|o|":
                case "|O|":
                    return "𰀆";
                case "#giggle#":
                    return "𰀇";
                case "#doh#":
                    return "𰀈";
                case "#smell#":
                    return "𰀉";
                case "#idea#":
                    return "𰀊";
                case "#thumbsup#":
                    return "𰀋";
                case "#sorry#":
                    return "𰀌";
                case "#wait#":
                    return "𰀍";
                case "#ninja#":
                    return "𰀎";
                case "#horny#":
                    return "𰀏";
                default:
                    return emoticon;
            }
        }
    }
}
