/*
 * Shows an integer count. The Count dependency property defaults to 0, and its change callback
 * writes each new value into the TxtCount text element.
 */
namespace Velrovo.IXNERO.UI.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class Badge : UserControl
    {
        public static readonly DependencyProperty CountProperty = DependencyProperty.Register(
            nameof(Count), typeof(int), typeof(Badge), new PropertyMetadata(0, OnCountChanged));

        public int Count
        {
            get
            {
                return (int)GetValue(CountProperty);
            }

            set
            {
                SetValue(CountProperty, value);
            }
        }

        private static void OnCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not Badge badge)
            {
                return;
            }

            // WPF calls this only when the value actually changes, so the default 0 is never
            // written to TxtCount by this path.
            badge.TxtCount.Text = ((int)e.NewValue).ToString();
        }

        public Badge()
        {
            InitializeComponent();
        }
    }
}
