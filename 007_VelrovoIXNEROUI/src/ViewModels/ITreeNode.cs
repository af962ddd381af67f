/*
 * Declares the settable expanded and favorite flags that tree entries share.
 */
namespace Velrovo.IXNERO.UI.ViewModels
{
    public interface ITreeNode
    {
        bool IsExpanded { get; set; }
        bool IsFavorite { get; set; }
    }
}
