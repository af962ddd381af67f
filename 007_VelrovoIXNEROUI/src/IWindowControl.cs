/*
 * Declares one operation that opens a detail window for a person display view model.
 */
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.ChatBase.Data;
using Velrovo.IXNERO.ChatBase.UI;

namespace Velrovo.IXNERO.UI
{
    public interface IWindowControl
    {
        void OpenPersonDetailWindow(ViewModels.IPersonDisplayViewModel viewModel);
    }
}
