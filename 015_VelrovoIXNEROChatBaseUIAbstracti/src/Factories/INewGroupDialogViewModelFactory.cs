using System.Collections.Immutable;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;

namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.Factories;

public interface INewGroupDialogViewModelFactory
{
    INewGroupDialogViewModel CreateNewGroupDialogViewModel(string chatId, IImmutableList<string> currentMembers);
}
