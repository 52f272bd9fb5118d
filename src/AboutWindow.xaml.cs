/*
 * Shows an about window modally over a dimmed owner and opens its hyperlinks with the shell.
 * ShowDialog puts the owner's current content into a new Grid with a half-transparent black layer
 * on top, then blocks until the about window closes. Window_Closed undoes this by taking that
 * Grid's first child back out and making it the owner's content again, so the two steps work as a
 * pair.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;

namespace BPA
{
    /// <summary>
    /// AboutWindow.xaml 的互動邏輯
    /// </summary>
    public partial class AboutWindow : Window
    {          
        public AboutWindow()
        {
            InitializeComponent();   
        }

        public static void ShowDialog(Window owner)
        {           
            var grid = new Grid();
            // Alpha 128 out of 255 gives about 50% black over the owner's content.
            grid.Background = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0));
            
            var content = owner.Content as UIElement;
            // The content is detached first because a UIElement can have only one parent, and
            // adding it to the new Grid while the window still holds it would throw.
            owner.Content = null;
            
            var newContent = new Grid();
            newContent.Children.Add(content);
            newContent.Children.Add(grid);
            
            owner.Content = newContent;

            var window = new AboutWindow();
            window.Owner = owner;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;                       
            window.ShowDialog();                     
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }

        private void OKbutton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {                       
            var grid = Owner.Content as Grid;
            // Index 0 is the original content, because ShowDialog added it before the dimming
            // layer.
            var content = VisualTreeHelper.GetChild(grid, 0) as UIElement;
            grid.Children.Remove(content);                       
            Owner.Content = content;
        }
    }
}
