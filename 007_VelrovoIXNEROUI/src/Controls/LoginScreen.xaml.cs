/*
 * Code-behind for a WPF login control whose constructor fills the logo, powered-by image and
 * default server suffix from branding resources. Login is handed to the Identity object set as
 * DataContext, which must be assigned before the button is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velrovo.IXNERO.UI.Converters;
using Velrovo.IXNERO.Resources;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    /// Interaction logic for LoginScreen.xaml
    /// </summary>
    public partial class LoginScreen
    {
        public LoginScreen()
        {
            InitializeComponent();

            var converter = new ImageToBitmapImageConverter();
            // The converter gets null for target type, parameter and culture, and its result is
            // cast straight to BitmapImage.
            var poweredByImage = (System.Windows.Media.Imaging.BitmapImage)converter.Convert(Brandings.PoweredBy, null, null, null);
            var logo = (System.Windows.Media.Imaging.BitmapImage)converter.Convert(Brandings.Logo, null, null, null);
            PoweredBy.Source = poweredByImage;
            Logo.Source = logo;
            TextBlockDefaultServer.Text = Brandings.ServerPostFix;
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so only an explicit unchecked state clears the
            // hot-desking id.
            if (ChkHotDesking.IsChecked == false)
                TextBoxHotDeskingId.Text = "";

            ((BusinessLayer.Identity)DataContext).Login(TextBoxPassword.Password);
            // The password is wiped right after Login so it does not stay in the box.
            TextBoxPassword.Password = "";
        }

        private void tbPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            TextBoxPassword.Background = string.IsNullOrEmpty(TextBoxPassword.Password) ? System.Windows.Media.Brushes.Transparent : System.Windows.Media.Brushes.White;
        }

        private void LoginTextBox_GotFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }

        private void PasswordBox_GotFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ((PasswordBox)sender).SelectAll();
        }

        private void TextBoxServer_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Typing "host" shows the default suffix; "host.local" hides it.
            if (TextBoxServer.Text.Contains("."))
                TextBlockDefaultServer.Visibility = Visibility.Collapsed;
            else
                TextBlockDefaultServer.Visibility = Visibility.Visible;
        }
    }
}
