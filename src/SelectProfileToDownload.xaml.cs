/*
 * Modal picker that lists the given profiles through the profileViewSource collection view and
 * reports a Yes or No answer. ShowWindow blocks until the window closes and then returns the
 * static _result. Yes passes the selected profile to the owner before closing. No, or closing the
 * window any other way, gives No. The confirm flag lets Window_Closing tell a button close apart
 * from a plain close.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Dapper;

namespace BPA
{
    /// <summary>
    /// SelectProfileToDownload.xaml 的互動邏輯
    /// </summary>
    public partial class SelectProfileToDownload : Window
    {
        /// <summary>
        /// Static, so it is shared by every instance and keeps the last answer until a button or
        /// Window_Closing overwrites it.
        /// </summary>
        private static MessageBoxResult _result = MessageBoxResult.No;

        public bool confirm { get; set; }

        private System.Windows.Data.CollectionViewSource collectionViewSource;

        public ObservableCollection<Profile> Profilelist;

        public SelectProfileToDownload()
        {
            InitializeComponent();

            collectionViewSource = (System.Windows.Data.CollectionViewSource)FindResource("profileViewSource");
            // Profilelist has not been assigned yet in this constructor, so the view starts with a
            // null source.
            collectionViewSource.Source = Profilelist;

        }

        public SelectProfileToDownload(ObservableCollection<Profile> list)
        {
            InitializeComponent();

            Profilelist = list;
            collectionViewSource = (System.Windows.Data.CollectionViewSource)FindResource("profileViewSource");
            collectionViewSource.Source = Profilelist;
        }




        public MessageBoxResult ShowWindow()
        {
            this.ShowDialog();
            // confirm is reset after the modal loop ends, so it does not carry over into a later
            // showing of the same window.
            confirm = false;
            return (_result);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            System.Windows.Data.CollectionViewSource profileViewSource = ((System.Windows.Data.CollectionViewSource)(this.FindResource("profileViewSource")));

        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            // Owner must be a Window1 instance or the cast throws. If no row is selected, the
            // selected profile is passed as null.
            _result = MessageBoxResult.Yes;
            ((Window1)this.Owner).SetSelectProfile(DataListView.SelectedItem as Profile);
            confirm = true;
            this.Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            _result = MessageBoxResult.No;
            confirm = true;
            this.Close();

        }

        private void DataListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Reminder_message.Text = LocalizeHelper.GetLocalizedString("Download_Please_select_a_user_profile_to_transfer_data", "Strings");
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

            // Button handlers set confirm before calling Close, so their answer is kept; closing
            // from the title bar leaves confirm false and forces No.
            if (confirm == false)
            {
                _result = MessageBoxResult.No;
            }
        }

    }
}
