/*
 * Asks the user for a region and records it both in the application's settings and in the Region
 * key of the Setting section of an INI file, then closes the dialog with a true result. The choice
 * is made through the combo box index and committed by the image button. When the window loads
 * taller or wider than the screen's work area, it is resized to the work-area height, its width is
 * scaled from that height, and it is centred horizontally at the top of the screen.
 */
using System;
using System.Configuration;
using System.Windows;

namespace BPA
{
    /// <summary>
    /// AppType.xaml 的互動邏輯
    /// </summary>
    public partial class AppType : Window
    {
        public string SettingFilename = "C:\\VendorApps\\BPA+\\Setting.ini";
        private SetupIniIP ini = new SetupIniIP();
        ViewModelString viewModelString = new ViewModelString();

        public AppType()
        {
            DataContext = viewModelString;
            InitializeComponent();
        }

        private double x_Shift = 8;
        private double y_Shift = 31;
        private void OnImageButtonClick(object sender, RoutedEventArgs e)
        {

            // Index 1 maps to USA and index 0 to Others. Any other index, including -1 when
            // nothing is selected, returns early, so the dialog stays open and nothing is written.
            if (RegionComboBox.SelectedIndex == 1)
            {

                BPA.Properties.Settings.Default.Region = "USA";
                ini.IniWriteValue("Setting", "Region", "USA", SettingFilename);
            }
            else if (RegionComboBox.SelectedIndex == 0)
            {
                BPA.Properties.Settings.Default.Region = "Others";
                ini.IniWriteValue("Setting", "Region", "Others", SettingFilename);
            }
            else
            {
                return;
            }
            // Setting DialogResult closes the modal window, and ShowDialog returns true to the
            // caller.
            this.DialogResult = true;

        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            double maxWindowHeight = SystemParameters.WorkArea.Height;
            double maxWindowWidth = SystemParameters.WorkArea.Width;
            double windowHeight = this.Height;
            double windowWidth = this.Width;

            if (windowHeight > maxWindowHeight || windowWidth > maxWindowWidth)
            {
                Console.WriteLine(maxWindowHeight.ToString() + " " + maxWindowWidth.ToString() + " " + windowHeight.ToString() +" "+ windowWidth.ToString());
              
                this.Height = maxWindowHeight;
                // Width scales with the height left after y_Shift, then x_Shift is added. For a
                // work-area height of 1040: (1040 - 31) / 779 * 1032 + 8 ≈ 1344.7.
                this.Width = (((maxWindowHeight - y_Shift) / 779) * 1032) + x_Shift;
                var width = SystemParameters.PrimaryScreenWidth;
                var height = SystemParameters.PrimaryScreenHeight;

                this.Left = width / 2 - this.Width / 2;
                this.Top =0;
            }

        }
    }
}
