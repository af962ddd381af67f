/*
 * Window that keeps its saved position and returns no identity to its base class.
 */
using Velrovo.IXNERO.BusinessLayer;

namespace Velrovo.IXNERO.UI
{
    public partial class ManualFavourite : PositionSaverWindow
    {
        public ManualFavourite() => InitializeComponent();

        protected override Identity FindIdentity() => null;
    }
}
