using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BPA
{
    /// <summary>
    /// SelectProfileToDownload.xaml 的互動邏輯
    /// </summary>
    public partial class SelectProfileToDownload : Window
    {
        CollectionViewSource collectionViewSource;

        public ObservableCollection<Profile> Profilelist;

        public SelectProfileToDownload()
        {
            InitializeComponent();

            collectionViewSource = FindResource("profileViewSource") as CollectionViewSource;

            // Profilelist has not been set by this constructor, so the view starts with no items.
            collectionViewSource.Source = Profilelist;
        }

        public SelectProfileToDownload(ObservableCollection<Profile> list)
        {
            InitializeComponent();

            Profilelist = list;

            collectionViewSource = FindResource("profileViewSource") as CollectionViewSource;

            // The view shows the caller's own collection, so items the caller adds or removes
            // appear in the list.
            collectionViewSource.Source = Profilelist;
        }

        private static MessageBoxResult _result = MessageBoxResult.No;

        public MessageBoxResult ShowWindow()
        {           
            // ShowDialog blocks until the window closes, so _result is read only after a button
            // has run.
            this.ShowDialog();

            return _result;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CollectionViewSource profileViewSource = (CollectionViewSource)FindResource("profileViewSource");
        }

        /// <summary>
        /// Owner must be a Window1, or the cast throws. SetSelectProfile receives null when nothing
        /// is selected.
        /// </summary>
        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            _result = MessageBoxResult.Yes;
            ((Window1)Owner).SetSelectProfile(DataListView.SelectedItem as Profile);
            this.Close();

        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            _result = MessageBoxResult.No;
            this.Close();
        }

        private void DataListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The reminder text is set again on every selection change.
            Reminder_message.Text = LocalizeHelper.GetLocalizedString("Please_select_a_user_profile_to_transfer_data");
        }
    }
}
