/*
 * Holds the contacts shown in the operator contact list and replaces them as one batch.
 * EnableCollectionSynchronization with the same lock that SetContactList takes lets WPF bindings
 * read the collection while it is rebuilt from another thread.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Windows.Data;
using Velrovo.IXNERO.BusinessLayer.Bindings;

namespace Velrovo.IXNERO.UI.ViewModels;

public class OperatorContactListViewModel : BindableBase
{
    public ObservableCollection<OperatorContactViewModel> ContactList { get; private set; } = new ObservableCollection<OperatorContactViewModel>();

    private readonly object contactListLock = new object();

    public OperatorContactListViewModel()
    {
        BindingOperations.EnableCollectionSynchronization(ContactList, contactListLock);
    }

    public void SetContactList(IEnumerable<OperatorContactViewModel> contactList)
    {
        lock (contactListLock)
        {
            ContactList.Clear();
            foreach (var contact in contactList)
            {
                ContactList.Add(contact);
            }
        }
    }

}
