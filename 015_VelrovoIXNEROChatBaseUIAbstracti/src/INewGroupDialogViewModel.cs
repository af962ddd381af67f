using System.Collections.ObjectModel;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Infrastructure;

namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels
{
    /// <summary>
    /// Shall this dialog create a new chat group or modify one already existing?
    /// </summary>
    public interface INewGroupDialogViewModel : IThemePathable
    {
        /// <summary>
        /// True for creating a new group, false for editing an existing one.
        /// </summary>
        bool IsCreatingNew { get; set; }
        /// <summary>
        /// Users already in the group when the dialog opens.
        /// </summary>
        IEnumerable<IChatDetailDataContext> InitialGroupUsers { get; set; }
        string GroupTitle { get; set; }
        ObservableCollection<IChatDetailDataContext> Chats { get; set; }
        /// <summary>
        /// Different from the one in ChatPopUpViewModel. This one actually only contains the Selected chats for the controls display.
        /// Use the other (ChatPopUpViewModel.CurrentlySelectedChats) for counting the concurrently selected chats for proper group size calculation.
        /// </summary>
        ObservableCollection<IChatDetailDataContext> CurrentlySelectedChats { get; set; }
        /// <summary>
        /// One command for both modes; what it does depends on IsCreatingNew.
        /// </summary>
        IRelayCommand ActionCommand { get; set; }
        Action CloseWindow { get; set; }
    }
}
