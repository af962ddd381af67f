/*
 * Holds one piece of text shared process-wide through a static property.
 */
namespace Velrovo.IXNERO.ChatBase.UI
{
    public static class DragDropBuffer
    {
        public static string Text { get; set; }
    }
}
