using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.UI.Converters;
using System.Windows.Media.Imaging;
using System.Globalization;
using System.Drawing;
using System.Windows;

namespace Velrovo.IXNERO.UI.ViewModels;

/// <summary>
/// This Class represents a single Person that can be displayed in a user interface.
/// It notifies, when a property changed.
/// </summary>
public class VoiceBoxPersonViewModel : PersonDisplayViewModel
{
    #region Constructors

    public VoiceBoxPersonViewModel(IPerson person)
    {
        SetPerson(person);

        Presence = PresenceState.NoPresence;
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Sets Needed properties to given person
    /// </summary>
    public void SetPerson(IPerson person)
    {
        if (person != null)
        {
            ImageToBitmapImageConverter converter = new();
            BitmapImage bitmap = (BitmapImage)converter.Convert(person.Avatar, typeof(Image), null, CultureInfo.InvariantCulture);
            // When the converter gives no bitmap, the previously set avatar is kept.
            if (bitmap != null)
            {
                // Freezing makes the bitmap read-only so it can be used by the UI thread even when
                // it was created on another thread.
                bitmap.Freeze();
                Avatar = bitmap;
            }

            DisplayName = person.FirstName + " " + person.LastName;
            DisplayLine2 = person.DisplayLine2;
            DisplayLine3 = person.CompanyName;
        }
        else
        {
            // A null person shows only the unknown label; avatar and the other lines keep their
            // former values.
            DisplayName = Velrovo.IXNERO.Resources.Properties.Resources.Unknown;
        }
    }

    #endregion Methods
}
