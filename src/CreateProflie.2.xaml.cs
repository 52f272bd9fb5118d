using System.Windows;
using System.Collections;
using System.Windows.Input;
using System.Windows.Controls;
using System;

namespace BPA
{
    /// <summary>
    /// CreateProflie.xaml 的互動邏輯
    /// </summary>
    public partial class CreateProflie : Window
    {
        ArrayList allUserProfileMail;

        private CreateProflie()
        {
            InitializeComponent ();
            MailtextBox.Focus();
        }

        public CreateProflie(ArrayList userMailList)
        {
            InitializeComponent();
            allUserProfileMail = userMailList;
            RepeatIDLabel.Visibility = Visibility.Hidden;
            OKbutton.IsEnabled = false;
            MailtextBox.Focus();
        }

        /// <summary>
        /// Uses the private constructor, then sets the same starting state as the public one: the
        /// duplicate warning is hidden and OK stays disabled until there is valid text. The owner
        /// must be a Window1, because the OK handler casts Owner to it.
        /// </summary>
        public static void ShowDialog(ArrayList userMailList, Window owner)
        {
            CreateProflie window = new CreateProflie();
            window.Owner = owner;

            window.RepeatIDLabel.Visibility = Visibility.Hidden;
            window.OKbutton.IsEnabled = false;
            window.allUserProfileMail = userMailList;

            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }

        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            foreach (string mail in allUserProfileMail)
            {
                TextBox textBox = sender as TextBox;
                Console.WriteLine(mail + textBox.Text);
            }

            // ArrayList.Contains compares with string equality, so only an exact, case-sensitive
            // match counts as an existing ID.
            if (allUserProfileMail.Contains(MailtextBox.Text))
            {
                RepeatIDLabel.Visibility = Visibility.Visible;
            }
            else
            {
                RepeatIDLabel.Visibility = Visibility.Hidden;
            }

            // OK is enabled only for non-empty text that is not already in the list.
            if (MailtextBox.Text.Length == 0 || allUserProfileMail.Contains(MailtextBox.Text))
            {
                OKbutton.IsEnabled = false;
            }
            else
            {
                OKbutton.IsEnabled = true;
            }
        }

        private void OKbutton_Click(object sender, RoutedEventArgs e)
        {
            // Throws if Owner is null or is not a Window1.
            Window1 parentWindow = (Window1)this.Owner;
            parentWindow.createNewProfile(MailtextBox.Text);
            this.Close();
            return;
        }

        private void Window_Closed(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Clicking the border or its label moves focus to the text box, so the whole row acts as
        /// the input field.
        /// </summary>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MailtextBox.Focus();
        }

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MailtextBox.Focus();
        }

    }
}
