/*
 * Shows a custom modal message box through static Show overloads that work like MessageBox.Show.
 * The fullest overload builds a fresh window and stores it in the static _messageBox. It then
 * hides the buttons that are not needed, sets the icon, and blocks in ShowDialog. Button_Click
 * records which button was pressed in the static _result and closes the window, and Show returns
 * that value. The other overloads only fill in a default caption, buttons or image. Because both
 * fields are static, only one box at a time fits this design.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;

namespace BPA
{
    /// <summary>
    /// Interaction logic for WpfMessageBox.xaml
    /// </summary>
    public partial class WpfMessageBox : Window
    {
        const uint MF_BYCOMMAND = 0x00000000;
        const uint MF_GRAYED = 0x00000001;
        const uint SC_CLOSE = 0xF060;
        /// <summary>
        /// WS_SYSMENU is the style bit for the title-bar system menu. GWL_STYLE selects the style
        /// word read and written by Get/SetWindowLong.
        /// </summary>
        const int WS_SYSMENU = 0x00080000;
        const int GWL_STYLE = -16;

        private IntPtr _windowHandle;

        static WpfMessageBox _messageBox;
        /// <summary>
        /// The result starts as No, and Show resets it to No before each display.
        /// </summary>
        private static MessageBoxResult _result = MessageBoxResult.No;

        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);
        [DllImport("user32.dll")]
        private static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        private WpfMessageBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The window handle exists only from this point on. Clearing WS_SYSMENU removes the
        /// title-bar close button and icon, which leaves the buttons as the normal way to close the
        /// box.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            _windowHandle = new WindowInteropHelper(this).Handle;

            SetWindowLong(_windowHandle, GWL_STYLE, GetWindowLong(_windowHandle, GWL_STYLE) & ~WS_SYSMENU);
        }

        /// <summary>
        /// Maps each MessageBoxType to a button set and an image. An unrecognised type returns No
        /// without showing any window.
        /// </summary>
        public static MessageBoxResult Show(string caption, string msg, MessageBoxType type)
        {
            switch (type)
            {
                case MessageBoxType.ConfirmationWithYesNo:
                    return Show(caption, msg, MessageBoxButton.YesNo, MessageBoxImage.Question);
                case MessageBoxType.ConfirmationWithYesNoCancel:
                    return Show(caption, msg, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                case MessageBoxType.Information:
                    return Show(caption, msg, MessageBoxButton.OK, MessageBoxImage.Information);
                case MessageBoxType.Error:
                    return Show(caption, msg, MessageBoxButton.OK, MessageBoxImage.Error);
                case MessageBoxType.Warning:
                    return Show(caption, msg, MessageBoxButton.OK, MessageBoxImage.Warning);
                default:
                    return MessageBoxResult.No;
            }
        }

        public static MessageBoxResult Show(string msg, MessageBoxType type)
        {
            return Show(string.Empty, msg, type);
        }

        public static MessageBoxResult Show(string msg)
        {
            return Show(string.Empty, msg, MessageBoxButton.OK, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string caption, string text)
        {
            return Show(caption, text, MessageBoxButton.OK, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string caption, string text, MessageBoxButton button)
        {
            return Show(caption, text, button, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string caption, string text, MessageBoxButton button, MessageBoxImage image)
        {
             // A new window is made on every call and replaces any earlier one held in
             // _messageBox.
             _messageBox = new WpfMessageBox()
            {
                txtMsg = { Text = text },
                Title = caption
            };

            // These two helpers act on _messageBox, so they must run after it has been assigned
            // above.
            SetVisibilityOfButtons(button);

            SetImageOfMessageBox(image);

            // If the box is closed without a button, such as with Alt+F4, _result stays No.
            _result = MessageBoxResult.No;
            _messageBox.ShowDialog();

            return _result;
        }

        /// <summary>
        /// Hidden keeps the layout space of the unused buttons, so the visible buttons stay where
        /// they are. Focus goes to the least committing choice: Cancel where it exists, otherwise
        /// No or OK.
        /// </summary>
        private static void SetVisibilityOfButtons(MessageBoxButton button)
        {
            switch (button)
            {
                case MessageBoxButton.OK:
                    _messageBox.btnCancel.Visibility = Visibility.Hidden;
                    _messageBox.btnNo.Visibility = Visibility.Hidden;
                    _messageBox.btnYes.Visibility = Visibility.Hidden;
                    _messageBox.btnOk.Focus();
                    break;

                case MessageBoxButton.OKCancel:
                    _messageBox.btnNo.Visibility = Visibility.Hidden;
                    _messageBox.btnYes.Visibility = Visibility.Hidden;
                    _messageBox.btnCancel.Focus();
                    break;

                case MessageBoxButton.YesNo:
                    _messageBox.btnOk.Visibility = Visibility.Hidden;
                    _messageBox.btnCancel.Visibility = Visibility.Hidden;
                    _messageBox.btnNo.Focus();
                    break;

                // YesNoCancel hides only OK and shows Yes, No and Cancel.
                case MessageBoxButton.YesNoCancel:
                    _messageBox.btnOk.Visibility = Visibility.Hidden;
                    _messageBox.btnCancel.Focus();
                    break;
            }
        }

        private static void SetImageOfMessageBox(MessageBoxImage image)
        {
            switch (image)
            {
                case MessageBoxImage.Delete:
                    _messageBox.SetImage("icon_delete.png");
                    break;

                case MessageBoxImage.Save:
                    _messageBox.SetImage("icon_save.png");
                    break;
                // Warning and Reminder use the same icon file.
                case MessageBoxImage.Warning:
                    _messageBox.SetImage("icon_Reminder.png");
                    break;
                case MessageBoxImage.Question:
                    _messageBox.SetImage("Question.png");
                    break;
                case MessageBoxImage.Information:
                    _messageBox.SetImage("Information.png");
                    break;
                case MessageBoxImage.USB:
                    _messageBox.SetImage("icon_usb.png");
                    break;
                case MessageBoxImage.Error:
                    _messageBox.SetImage("Error.png");
                    break;
                case MessageBoxImage.Reminder:
                    _messageBox.SetImage("icon_Reminder.png");
                    break;

                // None, and any value not listed above, hides the image element.
                case MessageBoxImage.None:
                default:
                    _messageBox.img.Visibility = Visibility.Hidden;
                    break;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button is found by comparing references. A sender that matches none of
            // the four gives None.
            if (sender == btnOk)
                _result = MessageBoxResult.OK;

            else if (sender == btnYes)
                _result = MessageBoxResult.Yes;

            else if (sender == btnNo)
                _result = MessageBoxResult.No;

            else if (sender == btnCancel)
                _result = MessageBoxResult.Cancel;

            else
                _result = MessageBoxResult.None; 

            this.Close();
        }

        private void SetImage(string imageName)
        {
            // For example, "Error.png" becomes the relative URI "/images/Error.png".
            var uri = new Uri(string.Format("/images/{0}", imageName), UriKind.RelativeOrAbsolute);
            img.Source = new BitmapImage(uri);
        }
    }
}
