using System.Windows;
using System.Windows.Controls;

namespace BPA
{
    /// <summary>
    /// The note cell of the readings list: a TextBox that also carries the bpm_id of its reading.
    /// </summary>
    public class CustomTextBox : TextBox
    {
        public static readonly DependencyProperty Bpm_idProperty =
            DependencyProperty.Register("Bpm_id", typeof(string), typeof(CustomTextBox));

        public string Bpm_id
        {
            get { return (string)GetValue(Bpm_idProperty); }
            set { SetValue(Bpm_idProperty, value); }
        }
    }
}
