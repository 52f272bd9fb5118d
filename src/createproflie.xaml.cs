/*
 * Dialog that asks for an email for a new profile. It checks the entered text against a list of
 * existing emails, disables OK when the text is empty or already taken, and shows a warning label
 * for a duplicate. OK passes the text to the owner, which must be a Window1, and closes. It opens
 * through either the public constructor or the static ShowDialog, which centres it on the owner
 * and blocks until it closes.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BPA
{
    /// <summary>
    /// Interaction logic for CreateProflie.xaml
    /// </summary>
    public partial class CreateProflie : Window
    {
        ArrayList allUserProfileMail;

        /// <summary>
        /// Leaves the email list null and does not hide the warning label; the static ShowDialog
        /// sets both.
        /// </summary>
        private CreateProflie()
        {
            InitializeComponent();
            MailtextBox.Focus();
        }

        /// <summary>
        /// Sets no Owner, so the caller has to assign one before the OK click casts it.
        /// </summary>
        public CreateProflie(ArrayList userMailList)
        {
            InitializeComponent();
            allUserProfileMail = userMailList;
            RepeatIDLabel.Visibility = Visibility.Hidden;
            OKbutton.IsEnabled = false;
            MailtextBox.Focus();
        }

        public static void ShowDialog(ArrayList userMailList, Window owner)
        {
            var dialog = new CreateProflie()
            {
                Owner = owner
            };
            dialog.RepeatIDLabel.Visibility = Visibility.Hidden;
            dialog.OKbutton.IsEnabled = false;
            dialog.allUserProfileMail = userMailList;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialog.ShowDialog();
        }

        /// <summary>
        /// Runs on every keystroke. Contains uses each item's Equals, so only exact, case-sensitive
        /// matches count as duplicates.
        /// </summary>
        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            foreach (string items in allUserProfileMail)
            {
                TextBox tb = sender as TextBox;
                System.Console.WriteLine(items + tb.Text);
            }

            if (allUserProfileMail.Contains(MailtextBox.Text))
            {
                RepeatIDLabel.Visibility = Visibility.Visible;
            }
            else
            {
                RepeatIDLabel.Visibility = Visibility.Hidden;
            }

            if (MailtextBox.Text.Length == 0 || allUserProfileMail.Contains(MailtextBox.Text) == true)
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
            ((Window1)this.Owner).createNewProfile(MailtextBox.Text);
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Clicking the border or the label moves focus to the email box.
        /// </summary>
        private void Border_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MailtextBox.Focus();
        }

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MailtextBox.Focus();
        }
    }
}
