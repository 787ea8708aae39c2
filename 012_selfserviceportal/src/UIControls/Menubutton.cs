using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace UIControls
{
    /// <summary>
    /// An entry of the portal's left menu: a button showing MenuText, marked while it is the
    /// selected entry.
    /// </summary>
    public class Menubutton : Button
    {
        /// <summary>
        /// Changing MenuText replaces Content. The default empty text raises no change, so Content
        /// stays unset until MenuText is given.
        /// </summary>
        public static readonly DependencyProperty MenuTextProperty =
            DependencyProperty.Register("MenuText", typeof(string), typeof(Menubutton), new PropertyMetadata(string.Empty, OnMenuTextChanged));

        /// <summary>
        /// The default false raises no change, so the constructor sets the matching transparent
        /// background itself.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(Menubutton), new PropertyMetadata(false, OnIsSelectedChanged));

        public string MenuText
        {
            get { return (string)GetValue(MenuTextProperty); }
            set { SetValue(MenuTextProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public Menubutton()
        {
            HorizontalContentAlignment = HorizontalAlignment.Left;
            Padding = new Thickness(12, 0, 0, 0);
            BorderThickness = new Thickness(0);
            Background = Brushes.Transparent;
        }

        private static void OnMenuTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Menubutton)d).Content = e.NewValue;
        }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Menubutton button = (Menubutton)d;
            // The marking is set as local values, which take precedence over style setters for
            // Background and FontWeight.
            button.Background = (bool)e.NewValue ? Brushes.White : Brushes.Transparent;
            button.FontWeight = (bool)e.NewValue ? FontWeights.Bold : FontWeights.Normal;
        }
    }

    /// <summary>
    /// An image slot of the catalog page; nothing drives it.
    /// </summary>
    public class GifImage : System.Windows.Controls.Image
    {
    }
}
