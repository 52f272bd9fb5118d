/*
 * Drives the main window of a desktop blood pressure app: it downloads readings from a USB HID
 * monitor, stores them with user profiles in a local SQLite file, and shows them as a filtered
 * list, a set of averages and a graph, with CSV, PDF and backup export and import. The constructor
 * sets the culture, region, update check and database file, loads the profiles, selects one and
 * hooks the HID events; OnSourceInitialized then hands the window handle to bpaHid so that WndProc
 * can forward device messages. When a device arrives, the handler picks 3G or 4G parsers and
 * starts a download, and BpaHid_AllDataReceived moves through a chain of commands, each reply
 * sending the next, until ReadData stores the new readings. SelectProfile, BPMlist, the filter
 * bounds in viewModelString and the Global date and time formats are shared by nearly every
 * handler. Any change to the readings or the filter has to be followed by RefreshAverage, which
 * rebuilds the summary and graph from the filtered view.
 */
using AutoUpdaterDotNET;
using BPA.DataGrpah;
using BPAComm;
using BPAComm.Decode;
using Dapper;
using Microsoft.Data.Sqlite;
using Microsoft.Win32;
using MicrolifeHid;
using MicrolifeHid.Decode;
using PdfSharp.Drawing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Xml;
using Microsoft.Win32.SafeHandles;
using System.Data.Common;
using System.Globalization;
using WPFLocalizeExtension.Engine;
using MessageBox = System.Windows.MessageBox;
using XFontStyle = PdfSharp.Drawing.XFontStyleEx;
using SqlCipherCompat;

namespace BPA
{
    /// <summary>
    /// Window1.xaml 的互動邏輯
    /// </summary>
    public partial class Window1 : System.Windows.Window
    {
        /// <summary>
        /// Created near the end of the constructor; OnSourceInitialized and every device command
        /// handler use it, so it must exist before the window handle is created.
        /// </summary>
        private BPAHid bpaHid { get; set; }
        /// <summary>
        /// Null until a device arrives; BpaHid_SpecifiedDeviceArrived replaces it with a 3G or 4G
        /// parser, and the ReadData reply decodes the downloaded bytes with it.
        /// </summary>
        private DataParser dataParser;
        /// <summary>
        /// Holds a 3G or 4G parser like dataParser; reply handlers cast it with as, so a parser of
        /// the other generation would give null there.
        /// </summary>
        private DeviceInfoParser deviceInfoParser;
        private AllDataEventArgs.CmdEnum currentCmd;

        /// <summary>
        /// Raw bytes of the most recent device reply. It starts empty and is overwritten by every
        /// AllDataReceived event before that reply is dispatched.
        /// </summary>
        private byte[] currentRawData = new byte[0];

        /// <summary>
        /// A 3G device answers the version and ID requests in separate replies, so each is kept in
        /// its own buffer until the ReadUserIdAndArrVer reply parses both.
        /// </summary>
        private byte[] verRawData3g = new byte[0];
        private byte[] idRawData3g = new byte[0];

        /// <summary>
        /// Decoded readings from the last ReadData reply, filled through an out parameter. It stays
        /// null until a download has been parsed.
        /// </summary>
        private List<BPData> allData;
        /// <summary>
        /// In-memory copy of every profile. The constructor loads it, createNewProfile adds unsaved
        /// profiles, the .bak import adds new ones and deleting a profile removes it; the profile
        /// picker is filled from it.
        /// </summary>
        private List<Profile> allProfile;

        /// <summary>
        /// Earliest and latest reading times of the current profile, worked out by
        /// BPMlist_CollectionChanged; they serve as the bounds of the all-data preset
        /// (dayRangeIndex 2).
        /// </summary>
        private DateTime allDataFrom;
        private DateTime allDataTo;

        /// <summary>
        /// Email of the last selected profile, read from the ini at startup; LoadProfileFromDB
        /// matches it to restore the selection, and saving a new profile updates it.
        /// </summary>
        private string SelectProfileMail;
        /// <summary>
        /// The profile being shown or edited, or null when none is selected. CSV and PDF export,
        /// XML import and the download chain read it without a null check, so they expect a profile
        /// to be selected.
        /// </summary>
        private Profile SelectProfile;
        /// <summary>
        /// Filled by the 3G version parser and passed to ParseData for every generation; on a 4G
        /// device it keeps whatever value it already had.
        /// </summary>
        private ArrhythmiaEnum arrVer;

        private bool IsWindow_ContentRendered;
        /// <summary>
        /// Rebuilt from allProfile each time just before CreateProflie.ShowDialog receives it.
        /// </summary>
        private ArrayList allUserProfileMail = new ArrayList();
        /// <summary>
        /// Picks the file that SetSqliteConnectionStringBuilder opens: true after a successful
        /// migration or when the encrypted file already exists, false only when the migration check
        /// failed and the plain file stays in use.
        /// </summary>
        private bool db_encrypt_flag = false;
        /// <summary>
        /// True only while the profile picker opened by btnSelectPatient_Click is showing; the
        /// device handlers check it so they do not open a second picker on top of it.
        /// </summary>
        private bool isShowCreateProfileWindow = false;

        /// <summary>
        /// Taken from the window resources on every LoadBPDataToList; it is null until the first
        /// load. Its filtered View feeds the averages, the graph, CSV and PDF.
        /// </summary>
        private CollectionViewSource collectionViewSource;
        /// <summary>
        /// Passed as is to ReadData and to the 4G ClearData; this class never changes it.
        /// </summary>
        private int selectedUserIndex = 0xFD;
        private ViewModelString viewModelString = new ViewModelString();
        /// <summary>
        /// False while LoadBPDataToList rebuilds the list, so the date picker handlers skip their
        /// preset checks and their RefreshAverage during that rebuild.
        /// </summary>
        private bool initDB;

        /// <summary>
        /// Last accepted text of the height or weight box being typed in. A keystroke that fails
        /// validation puts this text back. Both boxes share it, and Contents_GotFocus resets it on
        /// focus.
        /// </summary>
        private string maintainsession = "";

        /// <summary>
        /// Graphics object on an A4 page of a PDF document that is never saved;
        /// customTextBox_TextChanged uses it with infoFont only to measure text width.
        /// </summary>
        private XGraphics gfx;
        private XFont infoFont;

        /// <summary>
        /// The unselected brushes are created again with images in the constructor, so these
        /// initial empty brushes are replaced before use.
        /// </summary>
        private ImageBrush TableItem1_Unselected = new ImageBrush();
        private ImageBrush TableItem2_Unselected = new ImageBrush();
        private ImageBrush TableItem3_Unselected = new ImageBrush();
        private ImageBrush TableItem4_Unselected = new ImageBrush();

        private ImageBrush TableItem1_Selected;
        private ImageBrush TableItem2_Selected;
        private ImageBrush TableItem3_Selected;
        private ImageBrush TableItem4_Selected;

        /// <summary>
        /// The ini file that holds Region, SelectProfileMail and the Test/UpdateChecker flag; it is
        /// read through ini.
        /// </summary>
        public String SettingFilename = @"C:\VendorApps\BPA+\Setting.ini";
        private SetupIniIP ini = new SetupIniIP();
        /// <summary>
        /// Poll timer for 3G devices. It is created on device arrival, disabled by the
        /// ReadDeviceTime reply, and disabled and cleared on removal or after seven ticks.
        /// </summary>
        private System.Timers.Timer timerCheckVer;
        private int timerCheckVer_Count;

        /// <summary>
        /// Start of a download; the reply handlers print the elapsed milliseconds to the console
        /// for each step.
        /// </summary>
        private DateTime time_start;

        /// <summary>
        /// Shared connection state: HidConnected gates every device command, and
        /// CurrentBPAGeneration chooses the parsers.
        /// </summary>
        public BPMStatus BPMStatus
        {
            get; set;
        }

        private const int ERROR_SHARING_VIOLATION = 32;
        private static string SavePath = @"C:\VendorApps\BPA+";

        /// <summary>
        /// The plain file is the older store; the constructor migrates it into the encrypted file
        /// and deletes it once the copy checks out.
        /// </summary>
        private static string db_Path = @"C:\VendorApps\BPA+\DB.sqlite";
        private static string db_encrypt_Path = @"C:\VendorApps\BPA+\DB_encrypt.sqlite";
        /// <summary>
        /// Key of the encrypted database; the .bak import also uses it to open backups that cannot
        /// be read without a key.
        /// </summary>
        private static string db_PassWord = "DB_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// Connection string for the plain file only; InitSQLiteDb and the comparison read in
        /// encryptDB use it.
        /// </summary>
        static string cnStr = @"data source=" + db_Path;

        /// <summary>
        /// Readings of the selected profile and the Source of collectionViewSource. Code that adds
        /// to it first checks Contains, which relies on BPM equality, to skip readings already
        /// present.
        /// </summary>
        ObservableCollection<BPM> BPMlist = new ObservableCollection<BPM>();

        /// <summary>
        /// DataContext of ScrollableView. Data and the horizontal axis range are rebuilt by
        /// LoadBPDataToList and RefreshAverage.
        /// </summary>
        private BPGraphViewModel bpGraphViewModel = new BPGraphViewModel();
        /// <summary>
        /// Last note text that fitted the width limit; customTextBox_TextChanged puts it back when
        /// an edit makes the text too wide.
        /// </summary>
        private string customTextBoxString;

        /// <summary>
        /// Holds one decoded reading as four strings (time, systolic, diastolic, pulse);
        /// BPReadingList builds them from allData.
        /// </summary>
        public class BPReading
        {
            private string measureTime;
            private string sysValue;
            private string diaValue;
            private string pulseValue;

            public BPReading(string measureTime, string sysValue, string diaValue, string pulseValue)
            {
                this.DT = measureTime;
                this.SYS = sysValue;
                this.DIA = diaValue;
                this.Pulse = pulseValue;
            }

            public string DT
            {
                get { return this.measureTime; }
                set { this.measureTime = value; }
            }
            public string SYS
            {
                get { return this.sysValue; }
                set { this.sysValue = value; }
            }
            public string DIA
            {
                get { return this.diaValue; }
                set { this.diaValue = value; }
            }
            public string Pulse
            {
                get { return this.pulseValue; }
                set { this.pulseValue = value; }
            }
        }


        [DllImport("user32.dll")]
        static extern IntPtr GetActiveWindow();
        // sdk for file access
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern SafeFileHandle CreateFile(
            string lpFileName,
            FileSystemRights dwDesiredAccess,
            FileShare dwShareMode,
            IntPtr securityAttrs,
            FileMode dwCreationDisposition,
            FileOptions dwFlagsAndAttributes,
            IntPtr hTemplateFile);

        /// <summary>
        /// Runs in this order: image brushes, the PDF font used for measuring, the UI language, the
        /// region prompt, the update check, the database file, the profiles, and last the HID
        /// hookup. DataContext is set before InitializeComponent so bindings find viewModelString,
        /// and the named controls are used only after it.
        /// </summary>
        public Window1()
        {
            TableItem1_Selected = new ImageBrush();
            TableItem1_Selected.ImageSource = new BitmapImage(new Uri("images/Menu Button_01_02.png", UriKind.Relative));

            TableItem2_Selected = new ImageBrush();
            TableItem2_Selected.ImageSource = new BitmapImage(new Uri("images/Menu Button_02_02.png", UriKind.Relative));

            TableItem3_Selected = new ImageBrush();
            TableItem3_Selected.ImageSource = new BitmapImage(new Uri("images/Menu Button_03_02.png", UriKind.Relative));

            TableItem4_Selected = new ImageBrush();
            TableItem4_Selected.ImageSource = new BitmapImage(new Uri("images/Menu Button_04_02.png", UriKind.Relative));

            TableItem1_Unselected = new ImageBrush();
            TableItem1_Unselected.ImageSource = new BitmapImage(new Uri("images/Menu Button_01_01.png", UriKind.Relative));

            TableItem2_Unselected = new ImageBrush();
            TableItem2_Unselected.ImageSource = new BitmapImage(new Uri("images/Menu Button_02_01.png", UriKind.Relative));

            TableItem3_Unselected = new ImageBrush();
            TableItem3_Unselected.ImageSource = new BitmapImage(new Uri("images/Menu Button_03_01.png", UriKind.Relative));

            TableItem4_Unselected = new ImageBrush();
            TableItem4_Unselected.ImageSource = new BitmapImage(new Uri("images/Menu Button_04_01.png", UriKind.Relative));

            // A document that is never saved, created only to get an XGraphics for MeasureString
            // in customTextBox_TextChanged.
            PdfSharp.Pdf.PdfDocument document = new PdfSharp.Pdf.PdfDocument();
            document.Info.Title = "Created with PDFsharp";

            PdfSharp.Pdf.PdfPage page = document.AddPage();
            page.Size = PdfSharp.PageSize.A4;

            gfx = XGraphics.FromPdfPage(page);

            // The enum value goes in as its name because PDFGetFont parses the name back with
            // Enum.Parse.
            infoFont = PDFGetFont(Enum.GetName(typeof(CustomFontPDF), CustomFontPDF.infoFont));

            // File.ReadAllText throws when language.ini is missing. The comparison is exact, so a
            // trailing newline or space in the file falls through to en-US.
            String language_use = File.ReadAllText("language.ini");
            if (language_use.Equals("pl-PL") ||
                language_use.Equals("en-US") ||
                language_use.Equals("de-DE") ||
                language_use.Equals("ru-RU") ||
                language_use.Equals("fr-FR") ||
                language_use.Equals("it-IT") ||
                language_use.Equals("el-GR") ||
                language_use.Equals("es-ES") ||
                language_use.Equals("ko-KR"))
            {
                LocalizeDictionary.Instance.Culture = CultureInfo.GetCultureInfo(language_use);
            }
            else
            {
                LocalizeDictionary.Instance.Culture = CultureInfo.GetCultureInfo("en-US");
            }


            if (!Directory.Exists(@"C:\VendorApps\BPA+\Report"))
            {
                Directory.CreateDirectory(@"C:\VendorApps\BPA+");
            }
            // An empty Region means the app type was never chosen, so AppType is shown modally;
            // the value is read again afterwards to see whether the dialog stored one.
            if (this.ini.IniReadValue("Setting", "Region", SettingFilename) == "")
            {
                AppType appType = new AppType();
                appType.ShowDialog();
            }

            if (this.ini.IniReadValue("Setting", "Region", SettingFilename) == "")
            {
                // Shutdown only asks the application to stop, so the rest of this constructor
                // still runs after it returns.
                Application.Current.Shutdown();
            }

            viewModelString.dayRangeto = DateTime.Now;
            viewModelString.dayRangeFrom = DateTime.Now;

            // ReportErrors is set twice; the later false is the value in force when Start runs.
            // Only the S3 handler is subscribed here.
            AutoUpdater.DownloadPath = Path.GetTempPath();
            AutoUpdater.ReportErrors = true;
            AutoUpdater.ShowSkipButton = false;
            AutoUpdater.ShowRemindLaterButton = false;

            AutoUpdater.CheckForUpdateEvent += AutoUpdaterOnCheckForUpdateEventForS3;

            AutoUpdater.ReportErrors = false;
            AutoUpdater.OpenDownloadPage = true;

            // Only the exact string "true" under Test/UpdateChecker selects the test update feed;
            // any other value uses the normal feed.
            if (this.ini.IniReadValue("Test", "UpdateChecker", SettingFilename) == "true")
            {
                AutoUpdater.Start("https://updates.vendor-site.example/bpa-test/AutoCheck.xml");
            }
            else
            {
                AutoUpdater.Start("https://updates.vendor-site.example/bpa/AutoCheck.xml");

            }
            if (!Directory.Exists(SavePath))
                Directory.CreateDirectory(SavePath);

            SelectProfileMail = this.ini.IniReadValue("Setting", "SelectProfileMail", SettingFilename);

            // Assigned before InitializeComponent so XAML bindings resolve against viewModelString
            // from the start.
            this.DataContext = viewModelString;

            // Opens with the all-data preset (2) and the whole-day time range (0);
            // LoadBPDataToList sets the same defaults on every reload.
            viewModelString.dayRangeIndex = 2;
            viewModelString.timeRangeIndex = 0;


            InitializeComponent();

            // Only "USA" turns on the IHB display and hides the AFIB and PAD counters and the
            // clear-memory option; every other region value becomes "Others", and the rest of the
            // class compares against these two strings.
            if (this.ini.IniReadValue("Setting", "Region", SettingFilename) == "USA")
            {
                Properties.Settings.Default.Region = "USA";
                this.bg_irregular_IHB_Logo.Visibility = Visibility.Visible;
                this.ihbCount_Label.Visibility = Visibility.Visible;

                this.afibCount_Label.Visibility = Visibility.Hidden;
                this.padCount_Label.Visibility = Visibility.Hidden;
                this.bg_irregular_Pad_Logo.Visibility = Visibility.Hidden;
                this.bg_irregular_Afib_Logo.Visibility = Visibility.Hidden;
                this.Clear_Memory_Border.Visibility = Visibility.Hidden;
            }
            else
            {
                Properties.Settings.Default.Region = "Others";
                this.afibCount_Label.Visibility = Visibility.Visible;
                this.padCount_Label.Visibility = Visibility.Visible;
                this.bg_irregular_Pad_Logo.Visibility = Visibility.Visible;
                this.bg_irregular_Afib_Logo.Visibility = Visibility.Visible;

                this.bg_irregular_IHB_Logo.Visibility = Visibility.Hidden;
                this.ihbCount_Label.Visibility = Visibility.Hidden;
                this.Clear_Memory_Border.Visibility = Visibility.Visible;
            }

            // The settings value stays "Others", but the text box shows the localized word for it.
            RegionTextBox.Text = Properties.Settings.Default.Region;
            if (Properties.Settings.Default.Region == "Others")
            {
                RegionTextBox.Text = LocalizeHelper.GetLocalizedString("Others", "Strings");
            }

            // Three cases: an encrypted file exists and is used; only the plain file exists and is
            // exported, checked and deleted; or neither exists and an empty encrypted schema is
            // created. When the check fails, the partial encrypted file is removed and the app
            // keeps using the plain file.
            db_encrypt_flag = false;
            // 轉換DB 明碼--> 密碼
            if (!File.Exists(db_encrypt_Path))
            {
                if (File.Exists(db_Path))
                {
                    if (encryptDB(db_Path, db_encrypt_Path, db_PassWord))
                    {
                        db_encrypt_flag = true;
                        File.Delete(db_Path);
                    }
                    else
                    {
                        File.Delete(db_encrypt_Path);
                        db_encrypt_flag = false;
                        WpfMessageBox.Show("", "Database encryption failed, please contact us.", MessageBoxButton.OK, MessageBoxImage.Reminder);
                    }
                }
                else
                {
                    InitSQLite_encrypt_Db();
                    db_encrypt_flag = true;
                }
            }
            else
            {
                db_encrypt_flag = true;
            }


            // A new list is made first because LoadProfileFromDB only appends. Passing a null
            // SelectProfile to SetSelectProfile opens the create-profile popup.
            allProfile = new List<Profile>();
            LoadProfileFromDB();
            SetSelectProfile(SelectProfile);
            SyncBtn.IsEnabled = false;
            IsWindow_ContentRendered = false;

            // Create the BPA HID instance
            bpaHid = new BPAHid();
            // The handlers that touch controls do so through the Dispatcher (Invoke or
            // BeginInvoke), apart from DisableSyncBtn, which sets the button directly.
            bpaHid.SpecifiedDeviceArrived += BpaHid_SpecifiedDeviceArrived;
            bpaHid.MicrolifeDeviceArrived += BpaHid_MicrolifeDeviceArrived;
            bpaHid.SpecifiedDeviceRemoved += BpaHid_SpecifiedDeviceRemoved;
            bpaHid.AllDataReceived += BpaHid_AllDataReceived;

            // Created only after SetSelectProfile has already run above, which is why
            // SetSelectProfile checks BPMStatus for null.
            this.BPMStatus = new BPMStatus();

            // Keeps the date of birth calendar from offering dates after today.
            this.dobCalendar.DisplayDateEnd = System.DateTime.Now;
        }

        /// <summary>
        /// Opens the keyed source, attaches the destination under the alias plaintext, copies
        /// everything into it with sqlcipher_export inside a transaction, then detaches it. A
        /// failure at any step throws and leaves the connection open.
        /// </summary>
        private void DecryptDB(string sourceFilename, string destinationFilename, string password)
        {
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
            builder.DataSource = sourceFilename;
            builder.Mode = SqliteOpenMode.ReadWriteCreate;
            builder.Password = password;

            SqliteConnection cnn = new SqliteConnection(builder.ToString());
            cnn.Open();
            // sqlcipher_export, called below, is registered on this connection, so this must run
            // before that statement.
            SqlCipherExport.Register(cnn);

            SqliteCommand command = cnn.CreateCommand();
            command.CommandText = "ATTACH DATABASE @destination AS plaintext KEY '';";
            command.Parameters.AddWithValue("@destination", destinationFilename);
            command.ExecuteNonQuery();
            // Cleared so the later statements on the same command do not carry the @destination
            // parameter.
            command.Parameters.Clear();

            SqliteTransaction transaction = cnn.BeginTransaction();
            command.Transaction = transaction;
            command.CommandText = "SELECT sqlcipher_export('plaintext')";
            command.ExecuteNonQuery();
            transaction.Commit();
            command.Transaction = null;

            command.CommandText = "DETACH DATABASE plaintext";
            command.ExecuteNonQuery();
            cnn.Close();
        }

        // 明碼DB 匯出成加密DB，並比對兩邊資料是否一致
        private bool encryptDB(string sourceFilename, string destinationFilename, string password)
        {
            // Pooling is off so that closing the connection releases the plain file handle; the
            // constructor deletes the plain file right after this method returns true.
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
            builder.DataSource = sourceFilename;
            builder.Mode = SqliteOpenMode.ReadWriteCreate;
            builder.Pooling = false;

            IEnumerable<Profile> encryptedProfiles;
            IEnumerable<Profile> plainProfiles;
            IEnumerable<BPM> encryptedBPMs;
            IEnumerable<BPM> plainBPMs;

            using (SqliteConnection cnn = new SqliteConnection(builder.ToString()))
            {
                cnn.Open();
                SqlCipherExport.Register(cnn);
                SqliteCommand command = cnn.CreateCommand();
                // The encrypted file is attached under the supplied key; the export copies all
                // tables and rows into it, and the detach closes it before the check below reopens
                // it.
                command.CommandText = "ATTACH DATABASE @destination AS encrypted KEY @password";
                command.Parameters.AddWithValue("@destination", destinationFilename);
                command.Parameters.AddWithValue("@password", password);
                command.ExecuteNonQuery();
                command.Parameters.Clear();

                command.CommandText = "SELECT sqlcipher_export('encrypted')";
                command.ExecuteNonQuery();

                command.CommandText = "DETACH DATABASE encrypted";
                command.ExecuteNonQuery();
                cnn.Close();
            }

            // The same builder is reused, pointed at the encrypted file with the key; pooling
            // stays off for it as well.
            builder.DataSource = destinationFilename;
            builder.Password = password;
            using (IDbConnection cnn = new SqliteConnection(builder.ToString()))
            {
                // Dapper opens the closed connection itself and buffers the rows, so the results
                // are still usable after Close.
                encryptedProfiles = cnn.Query<Profile>("SELECT * FROM ProfileList");
                encryptedBPMs = cnn.Query<BPM>("SELECT * FROM BPMList");
                cnn.Close();
            }

            // This read goes through cnStr, which leaves pooling at its default, so the pool is
            // cleared below before the plain file can be deleted.
            using (IDbConnection cnn = new SqliteConnection(cnStr))
            {
                plainProfiles = cnn.Query<Profile>("SELECT * FROM ProfileList");
                plainBPMs = cnn.Query<BPM>("SELECT * FROM BPMList");
                cnn.Close();
            }

            // The forced collection and ClearAllPools release file handles still held by finished
            // connections, so File.Delete on the plain file can succeed.
            GC.Collect();
            SqliteConnection.ClearAllPools();

            // Both tables must match element by element and in the same order under Profile and
            // BPM equality. One differing row, even with equal row counts, returns false, and the
            // constructor then deletes the encrypted file.
            if (encryptedProfiles.SequenceEqual(plainProfiles))
            {
                if (encryptedBPMs.SequenceEqual(plainBPMs))
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Does nothing when the encrypted file already exists. Otherwise it creates the file with
        /// the key and the two tables. The inserts elsewhere use positional VALUES lists, so the
        /// column order here is fixed.
        /// </summary>
        private void InitSQLite_encrypt_Db()
        {
            if (File.Exists(db_encrypt_Path))
            {
                return;
            }

            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
            builder.DataSource = db_encrypt_Path;
            builder.Mode = SqliteOpenMode.ReadWriteCreate;
            builder.Password = db_PassWord;

            using (IDbConnection cnn = new SqliteConnection(builder.ToString()))
            {
                // ProfileList.accountID is an autoincrement primary key; the profile insert passes
                // null for it so SQLite assigns the next id.
                cnn.Execute("CREATE TABLE ProfileList(\r\n    accountID INTEGER PRIMARY KEY AUTOINCREMENT,\r\n    accountID_cloud INTEGER,\r\n    email TEXT,\r\n    name TEXT,\r\n    gender INTEGER,\r\n    birthday TEXT,\r\n    height REAL,\r\n    weight REAL,\r\n    unit_type INTEGER,\r\n    sys_threshold INTEGER,\r\n    dia_threshold INTEGER,\r\n    date_format INTEGER,\r\n    time_format INTEGER,\r\n    morning_range TEXT,\r\n    evening_range TEXT,\r\n    region INTEGER,\r\n    device_id TEXT,\r\n    auto_clear INTEGER,\r\n    reserve1 TEXT,\r\n    reserve2 TEXT,\r\n    reserve3 TEXT,\r\n    reserve4 TEXT,\r\n    reserve5 TEXT,\r\n    reserve6 TEXT\r\n)");
                // device_model and reserve6 have no declared type, so SQLite stores whatever value
                // is bound.
                cnn.Execute("CREATE TABLE BPMList(\r\naccountID INTEGER, \r\naccountID_cloud INTEGER,\r\nbpm_id TEXT,\r\nuser_id TEXT,\r\ndate TEXT,\r\nsys INTEGER,\r\ndia INTEGER,\r\npul INTEGER,\r\npad INTEGER,\r\nafib INTEGER,\r\nmode INTEGER,\r\ncuff_ok INTEGER,\r\ndevice_model,\r\nnote TEXT,\r\nreserve1 TEXT,\r\nreserve2 TEXT,\r\nreserve3 TEXT,\r\nreserve4 TEXT,\r\nreserve5 TEXT,\r\nreserve6\r\n)");
                cnn.Close();
            }
        }

        /// <summary>
        /// Same schema without a key, created with the System.Data.SQLite provider at the plain
        /// path; it too returns early when that file exists.
        /// </summary>
        private void InitSQLiteDb()
        {
            if (File.Exists(db_Path))
            {
                return;
            }

            using (IDbConnection cnn = new SQLiteConnection(cnStr))
            {
                cnn.Execute("CREATE TABLE ProfileList(\r\n    accountID INTEGER PRIMARY KEY AUTOINCREMENT,\r\n    accountID_cloud INTEGER,\r\n    email TEXT,\r\n    name TEXT,\r\n    gender INTEGER,\r\n    birthday TEXT,\r\n    height REAL,\r\n    weight REAL,\r\n    unit_type INTEGER,\r\n    sys_threshold INTEGER,\r\n    dia_threshold INTEGER,\r\n    date_format INTEGER,\r\n    time_format INTEGER,\r\n    morning_range TEXT,\r\n    evening_range TEXT,\r\n    region INTEGER,\r\n    device_id TEXT,\r\n    auto_clear INTEGER,\r\n    reserve1 TEXT,\r\n    reserve2 TEXT,\r\n    reserve3 TEXT,\r\n    reserve4 TEXT,\r\n    reserve5 TEXT,\r\n    reserve6 TEXT\r\n)");
                cnn.Execute("CREATE TABLE BPMList(\r\naccountID INTEGER, \r\naccountID_cloud INTEGER,\r\nbpm_id TEXT,\r\nuser_id TEXT,\r\ndate TEXT,\r\nsys INTEGER,\r\ndia INTEGER,\r\npul INTEGER,\r\npad INTEGER,\r\nafib INTEGER,\r\nmode INTEGER,\r\ncuff_ok INTEGER,\r\ndevice_model,\r\nnote TEXT,\r\nreserve1 TEXT,\r\nreserve2 TEXT,\r\nreserve3 TEXT,\r\nreserve4 TEXT,\r\nreserve5 TEXT,\r\nreserve6\r\n)");
                cnn.Close();
            }
        }

        /// <summary>
        /// Appends every stored profile to allProfile, which the caller must have emptied. When
        /// several profiles share the remembered email, the last one read wins.
        /// </summary>
        private void LoadProfileFromDB()
        {
            SelectProfile = null;

            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
            SetSqliteConnectionStringBuilder(builder);

            using (IDbConnection cnn = new SqliteConnection(builder.ToString()))
            {
                foreach (Profile userprofile in cnn.Query<Profile>("SELECT * FROM ProfileList"))
                {
                    allProfile.Add(userprofile);
                    // The profile's date and time formats are applied as soon as it matches, so
                    // ResetUIDateFormat formats with them.
                    if (SelectProfileMail != "" && SelectProfileMail != null && SelectProfileMail == userprofile.email)
                    {
                        SelectProfile = userprofile;
                        Global.DateFormat = SelectProfile.date_format;
                        Global.TimeFormat = SelectProfile.time_format;
                        ResetUIDateFormat();
                    }
                }
                cnn.Close();
            }

            // 沒有記錄的user 則選第一位
            if (SelectProfile == null && allProfile.Count() > 0)
            {
                // No remembered email matched, so the first stored profile is selected; with no
                // profiles at all SelectProfile stays null.
                SelectProfile = allProfile.FirstOrDefault();
                Global.DateFormat = SelectProfile.date_format;
                Global.TimeFormat = SelectProfile.time_format;
                ResetUIDateFormat();
            }
        }

        private void LoadBPDataToList()
        {
            // Every reload resets the filter to the all-data and whole-day presets. initDB stays
            // false until the view is rebuilt, so the date picker handlers skip their checks
            // meanwhile.
            viewModelString.dayRangeIndex = 2;
            viewModelString.timeRangeIndex = 0;
            initDB = false;

            BPMlist.Clear();

            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
            SetSqliteConnectionStringBuilder(builder);

            using (IDbConnection cnn = new SqliteConnection(builder.ToString()))
            {
                if (SelectProfile != null)
                {
                    // Dapper binds @accountID from the accountID property of SelectProfile, so
                    // only that profile's readings are loaded.
                    foreach (BPM b in cnn.Query<BPM>("SELECT * FROM BPMList WHERE accountID = @accountID", SelectProfile))
                    {
                        BPMlist.Add(b);

                        // Region_USA is set on every loaded reading; it is not a database column.
                        if (Properties.Settings.Default.Region == "USA")
                        {
                            b.Region_USA = true;
                        }
                        else
                        {
                            b.Region_USA = false;
                        }
                    }
                }
                cnn.Close();
            }

            // Recomputes allDataFrom and allDataTo before the filter runs, because the all-data
            // preset uses them as its bounds.
            BPMlist_CollectionChanged();

            // FindResource throws when the key is missing, so the null check below is reached only
            // with a resource that exists.
            collectionViewSource = FindResource("bPMViewSource") as CollectionViewSource;
            collectionViewSource.Source = BPMlist;
            // Removing before adding keeps exactly one filter subscription, even though this
            // method runs on every profile change.
            collectionViewSource.Filter -= ShowOnlyTimeRange;
            collectionViewSource.Filter += ShowOnlyTimeRange;

            if (collectionViewSource != null)
            {
                RefreshAverage("A");
            }
            initDB = true;

            ScrollableView.DataContext = bpGraphViewModel;

            List<FinancialData> BPdataLists = new List<FinancialData>();

            // 依日期排序
            SortDescriptionCollection sdc = DataListView.Items.SortDescriptions;
            // An existing sort has its direction flipped: (Ascending 0 + 1) % 2 = 1 gives
            // Descending, and (1 + 1) % 2 = 0 gives Ascending. So each call of this method
            // reverses the date order of the list.
            ListSortDirection sd = ListSortDirection.Ascending;

            if (sdc.Count > 0)
            {
                sd = (ListSortDirection)(((int)sdc[0].Direction + 1) % 2);
                sdc.Clear();
            }

            sdc.Add(new SortDescription("dateTime", sd));

            // DataListView.Items is the filtered and sorted view, so the graph uses the same
            // readings in the same order. Readings dated 1970 mark a missing date and are left
            // out.
            foreach (BPM b in DataListView.Items)
            {
                if (b.dateTime.Year != 1970)
                {
                    FinancialData data = new FinancialData();
                    if (Global.DateFormat == SETTING_DATEFORMAT.YEAR_MONTH_DAY)
                    {
                        // A '/' in these custom formats becomes the current culture's date
                        // separator. With any DateFormat other than these two, DateString stays
                        // null and the result starts with a space.
                        data.DateString = b.dateTime.ToString("yyyy/MM/dd");
                    }
                    else if (Global.DateFormat == SETTING_DATEFORMAT.DAY_MONTH_YEAR)
                    {
                        data.DateString = b.dateTime.ToString("dd/MM/yyyy");
                    }
                    data.DateString = data.DateString + " ";
                    data.DateString = data.DateString + DateToString(b.dateTime);

                    data.Date = b.dateTime;
                    data.Sys = b.sys;
                    data.Dia = b.dia;
                    data.Pulse = b.pul;

                    BPdataLists.Add(data);
                }
            }

            bpGraphViewModel.Data = BPdataLists;

            if (BPdataLists.Count > 0)
            {
                // The axis runs from the first to the last item in view order; after the toggle
                // above makes the order descending, the origin is the later date.
                FinancialData BPdataStart = BPdataLists.First();
                FinancialData BPdataEnd = BPdataLists.Last();

                bpGraphViewModel.HorizontalAxis_Origin = BPdataStart.Date.Date;
                bpGraphViewModel.HorizontalAxis_End = BPdataEnd.Date.Date;
                return;
            }

            // With no dated readings the axis collapses to today.
            bpGraphViewModel.HorizontalAxis_Origin = System.DateTime.Now.Date;
            bpGraphViewModel.HorizontalAxis_End = System.DateTime.Now.Date;
        }

        /// <summary>
        /// TimeFormat 0 gives a 12-hour time with AM or PM, and 1 gives a 24-hour time; any other
        /// value returns an empty string. Example: 13:05 gives "PM 01:05" under format 0 and
        /// "13:05" under format 1.
        /// </summary>
        private string DateToString(DateTime _dateTime)
        {
            string timeString = "";

            if (Global.TimeFormat == 0)
            {
                // 無AM/PM 標示的文化 自行補上
                if (_dateTime.ToString("tt") == "")
                {
                    // Cultures with an empty AM/PM designator get an English prefix chosen by the
                    // hour: hours 0 to 11 give AM and 12 to 23 give PM.
                    if (_dateTime.Hour < 12)
                    {
                        return "AM " + _dateTime.ToString("hh:mm");
                    }
                    return "PM " + _dateTime.ToString("hh:mm");
                }
                return _dateTime.ToString("tt hh:mm");
            }

            if (Global.TimeFormat == 1)
            {
                return _dateTime.ToString("HH:mm");
            }

            return timeString;
        }

        /// <summary>
        /// Formats 1.1 in the current culture and looks for a dot: en-US gives "1.1" (true), de-DE
        /// gives "1,1" (false). The height and weight checks use it to pick a regex with a dot or a
        /// comma.
        /// </summary>
        private bool isDecimalpoint()
        {
            if ((1.1).ToString().IndexOf('.') == -1)
            {
                return false;
            }
            return true;
        }

        public XFont PDFGetFont(string useFont)
        {
            // Korean is the only UI culture that switches the PDF fonts to the Unicode family.
            return PDFGetFont(useFont, LocalizeDictionary.Instance.Culture.Name == "ko-KR");
        }

        /// <summary>
        /// The fonts of one name for both Window1 and CreatePDF, which passes its IsUnicode.
        /// </summary>
        public static XFont PDFGetFont(string useFont, bool isUnicode)
        {
            // The family strings are used exactly as written, trailing spaces included.
            // numberFamily is used only for the date and measurement-count fonts.
            string textFamily = isUnicode ? "Arial Unicode MS" : "Arial ";
            string numberFamily = isUnicode ? "Arial Unicode MS" : "Arial MT ";

            // Enum.Parse throws for a name that is not a CustomFontPDF member. infoFont uses the
            // Unicode family in every case, because note text measured with it can hold any
            // script.
            switch ((CustomFontPDF)Enum.Parse(typeof(CustomFontPDF), useFont))
            {
                case CustomFontPDF.pageEndFont:
                    return new XFont(textFamily, 7, XFontStyle.Regular);
                case CustomFontPDF.titleFont:
                    return new XFont(textFamily, 9, XFontStyle.Bold);
                case CustomFontPDF.infoFont:
                    return new XFont("Arial Unicode MS", 9, XFontStyle.Regular);
                case CustomFontPDF.unitFont:
                    return new XFont(textFamily, 10, XFontStyle.Bold);
                case CustomFontPDF.blockTitleFont:
                    return new XFont(textFamily, 14, XFontStyle.Bold);
                case CustomFontPDF.afibPadFont:
                    return new XFont(textFamily, 14, XFontStyle.Regular);
                case CustomFontPDF.dateInfoFont:
                    return new XFont(numberFamily, 21, XFontStyle.Regular);
                case CustomFontPDF.measurementLastInfoFont:
                    return new XFont(numberFamily, 24, XFontStyle.Regular);
                case CustomFontPDF.valueOfAfibPadFont:
                    return new XFont(textFamily, 50, XFontStyle.Regular);
                case CustomFontPDF.measurementTotalInfoFont:
                    return new XFont(numberFamily, 60, XFontStyle.Regular);
                case CustomFontPDF.valueOfSysDiaFont:
                    return new XFont(textFamily, 60, XFontStyle.Regular);
                case CustomFontPDF.valueOfPulseFont:
                    return new XFont(textFamily, 75, XFontStyle.Regular);
                default:
                    return new XFont(textFamily, 12, XFontStyle.Regular);
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {

            Console.WriteLine("enter Window_ContentRendered");
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The window is capped at 1046 by 808, and the height is cut to the work area when the
            // screen is smaller. Example: a work area 768 high gives a window height of 768.
            MaxHeight = 808;
            MaxWidth = 1046;

            App.Current.MainWindow.Height = 808;
            App.Current.MainWindow.Width = 1046;

            WindowInteropHelper helper = new WindowInteropHelper(Window.GetWindow(this));
            // The screen found here is only printed to the console; the height limit below comes
            // from SystemParameters.WorkArea.
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(helper.Handle);

            System.Console.WriteLine(screen.WorkingArea.Height.ToString());
            System.Console.WriteLine(screen.WorkingArea.Width.ToString());

            Double WorkHeight = SystemParameters.WorkArea.Height;

            // The size assignments above go to whatever window was App.Current.MainWindow at that
            // moment; from this line on it is this window.
            App.Current.MainWindow = this;

            if (WorkHeight < this.MaxHeight)
            {
                App.Current.MainWindow.Height = WorkHeight;
            }
        }

        /// <summary>
        /// A null args value means the check itself failed; the handler then switches to the S3
        /// handler and starts a check against the normal feed. When an update exists and the user
        /// answers Yes, the download URL opens through the shell.
        /// </summary>
        private void AutoUpdaterOnCheckForUpdateEvent(UpdateInfoEventArgs args)
        {
            if (args != null)
            {
                if (args.IsUpdateAvailable)
                {
                    if (WpfMessageBox.Show(LocalizeHelper.GetLocalizedString("Update_Check", "Strings"), string.Format("{0} ({1}) {2} {3} {4}", LocalizeHelper.GetLocalizedString("A_newer_version_1", "Strings"), args.CurrentVersion, LocalizeHelper.GetLocalizedString("A_newer_version_2", "Strings"), Application.ResourceAssembly.GetName().Name, LocalizeHelper.GetLocalizedString("A_newer_version_3", "Strings")), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                    {
                        try
                        {
                            Process.Start(new ProcessStartInfo(args.DownloadURL) { UseShellExecute = true });
                        }
                        catch (Exception exception)
                        {
                            MessageBox.Show(exception.Message, exception.GetType().ToString(), MessageBoxButton.OK);
                        }
                    }
                }
            }
            else
            {
                AutoUpdater.CheckForUpdateEvent -= AutoUpdaterOnCheckForUpdateEvent;
                AutoUpdater.CheckForUpdateEvent += AutoUpdaterOnCheckForUpdateEventForS3;
                AutoUpdater.Start("https://updates.vendor-site.example/bpa/AutoCheck.xml");

            }
        }

        /// <summary>
        /// Same prompt as the other update handler. When the check fails, it probes the product
        /// page with a web request and opens it only if the request succeeds; any exception ends
        /// silently.
        /// </summary>
        private void AutoUpdaterOnCheckForUpdateEventForS3(UpdateInfoEventArgs args)
        {
            if (args != null)
            {
                if (args.IsUpdateAvailable)
                {
                    if (WpfMessageBox.Show(LocalizeHelper.GetLocalizedString("Update_Check", "Strings"), string.Format("{0} ({1}) {2} {3} {4}", LocalizeHelper.GetLocalizedString("A_newer_version_1", "Strings"), args.CurrentVersion, LocalizeHelper.GetLocalizedString("A_newer_version_2", "Strings"), Application.ResourceAssembly.GetName().Name, LocalizeHelper.GetLocalizedString("A_newer_version_3", "Strings")), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                    {
                        try
                        {
                            Process.Start(new ProcessStartInfo(args.DownloadURL) { UseShellExecute = true });
                        }
                        catch (Exception exception)
                        {
                            MessageBox.Show(exception.Message, exception.GetType().ToString(), MessageBoxButton.OK);
                        }
                    }
                }
            }
            else
            {
                String _URL = "https://www.vendor-site.example/products/hypertension/software/";

                try
                {
                    System.Net.WebRequest.Create(_URL).GetResponse().Dispose();
                }
                catch (Exception)
                {
                    return;
                }
                Process.Start(new ProcessStartInfo(_URL) { UseShellExecute = true });
            }
        }

        #region Button btn_syncTime
        /// <summary>
        /// Runs through BeginInvoke, so it can be called from any thread, and it returns before the
        /// button changes.
        /// </summary>
        private void EnableSyncBtn()
        {

            Dispatcher.BeginInvoke(new Action(delegate ()
            {
                BitmapImage bi3 = new BitmapImage();
                Uri uriImage = new Uri(@"images\icon_Sync_yes.png", UriKind.Relative);
                
                bi3.BeginInit();
                bi3.UriSource = uriImage;
                bi3.EndInit();
                Image img1 = new Image();
                img1.Source = bi3;
                SyncBtn.Content = img1;
                this.SyncBtn.IsEnabled = true;
            }));
       
        }

        /// <summary>
        /// Unlike EnableSyncBtn, it changes the button at once on the calling thread.
        /// </summary>
        private void DisableSyncBtn()
        {
            BitmapImage bi3 = new BitmapImage();
            Uri uriImage = new Uri(@"images\icon_Sync_no.png", UriKind.Relative);

            bi3.BeginInit();
            bi3.UriSource = uriImage;
            bi3.EndInit();
            Image img1 = new Image();
            img1.Source = bi3;
            SyncBtn.Content = img1;

            this.SyncBtn.IsEnabled = false;
        }

        #endregion Button btn_syncTime

        /// <summary>
        /// dayRangeIndex: 0 is last week, 1 is last 30 days, 2 is all data, -1 is a custom range. A
        /// "from" date that no longer fits the current preset turns it into custom. A custom range
        /// that fits a preset, its "to" date included, switches back; if several fit, the later
        /// check wins.
        /// </summary>
        private void DatePicker_SelectedDateChanged_From(object sender, SelectionChangedEventArgs e)
        {
            // The shared handler only reads SelectedDate and changes nothing.
            this.DatePicker_SelectedDateChanged(sender, e);
            // initDB is false while LoadBPDataToList rebuilds the list, so date changes made by
            // that rebuild do not switch the preset.
            if (this.initDB == true)
            {
                if (viewModelString.dayRangeIndex == 0)
                {
                    // Example: dayRangeto at midnight of day D keeps preset 0 only when from is
                    // exactly D minus 6 days, which is seven days counted inclusively.
                    if (viewModelString.dayRangeFrom != viewModelString.dayRangeto.AddDays(-6.0))
                    {
                        viewModelString.dayRangeIndex = -1;
                    }
                }
                else if (viewModelString.dayRangeIndex == 1)
                {
                    // Preset 1 covers 30 inclusive days, so from must be exactly 29 days before
                    // to.
                    if (viewModelString.dayRangeFrom != viewModelString.dayRangeto.AddDays(-29.0))
                    {
                        viewModelString.dayRangeIndex = -1;
                    }
                }
                else if (viewModelString.dayRangeIndex == 2)
                {
                    // allDataFrom carries the time of the earliest reading, so from must equal
                    // that exact moment, not just its day.
                    if (viewModelString.dayRangeFrom != allDataFrom)
                    {
                        viewModelString.dayRangeIndex = -1;
                    }
                }
                else if (viewModelString.dayRangeIndex == -1)
                {
                    // DateTime.Today is midnight, so the week and month presets come back only
                    // when to is today at midnight.
                    if (viewModelString.dayRangeFrom == viewModelString.dayRangeto.AddDays(-6.0) && viewModelString.dayRangeto == DateTime.Today)
                    {
                        viewModelString.dayRangeIndex = 0;
                    }
                    if (viewModelString.dayRangeFrom == viewModelString.dayRangeto.AddDays(-29.0) && viewModelString.dayRangeto == DateTime.Today)
                    {
                        viewModelString.dayRangeIndex = 1;
                    }
                    if (viewModelString.dayRangeFrom == allDataFrom && viewModelString.dayRangeto == allDataTo)
                    {
                        viewModelString.dayRangeIndex = 2;
                    }
                }

                // Every date change that gets past the initDB check refilters the view and
                // recomputes averages and the graph.
                if (collectionViewSource != null)
                {
                    RefreshAverage("B");
                }
            }
        }

        /// <summary>
        /// Presets 0 and 1 need to to be today at midnight, and preset 2 needs allDataTo; any other
        /// to date makes the range custom. Only the from handler switches a custom range back to a
        /// preset.
        /// </summary>
        private void DatePicker_SelectedDateChanged_To(object sender, SelectionChangedEventArgs e)
        {
            this.DatePicker_SelectedDateChanged(sender, e);
            if (this.initDB == true)
            { 
                if (viewModelString.dayRangeIndex == 0)
                {
                    if (viewModelString.dayRangeto != new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day))
                    {
                        viewModelString.dayRangeIndex = -1;
                    }
                }
                else if (viewModelString.dayRangeIndex == 1)
                {
                    if (viewModelString.dayRangeto != new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day))
                    {
                        viewModelString.dayRangeIndex = -1;
                    }
                }
                else if (viewModelString.dayRangeIndex == 2 && viewModelString.dayRangeto != allDataTo)
                {
                    viewModelString.dayRangeIndex = -1;
                }
                if (collectionViewSource != null)
                {
                    RefreshAverage("C");
                }
            }
        }

        private void DatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            DatePicker datePicker = sender as DatePicker;
            if (datePicker.SelectedDate.HasValue)
            {
            }
        }

        //--Set the DisplayDateStart, DisplayDateEnd, and DisplayDate properties-----
        private void SetDisplayDates()
        {
            // Limits the from calendar to the days of one fixed month and puts its display on the
            // fifth.
            fromMonthlyCalendar.DisplayDate = new DateTime(2010, 3, 5);
            fromMonthlyCalendar.DisplayDateStart = new DateTime(2010, 3, 1);
            fromMonthlyCalendar.DisplayDateEnd = new DateTime(2010, 3, 31);
        }

        /// <summary>
        /// The window handle exists only from this point, so the message hook and
        /// bpaHid.RegisterHandle are set up here rather than in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(WndProc);
            this.bpaHid.RegisterHandle(source.Handle);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Every window message goes to bpaHid. handled stays false and zero is returned, so
            // WPF still processes each message normally.
            this.bpaHid.ParseMessages(msg, wParam);
            return IntPtr.Zero;
        }

        /// <summary>
        /// Stops the 3G poll timer before dropping it, then marks the device disconnected, which
        /// blocks further commands, and greys out the sync button.
        /// </summary>
        private void BpaHid_SpecifiedDeviceRemoved(object sender, EventArgs e)
        {
            if (timerCheckVer != null)
            {
                timerCheckVer.Enabled = false;
            }
            timerCheckVer = null;

            this.BPMStatus.HidConnected = false;
            this.DisableSyncBtn();
        }

        private void BpaHid_MicrolifeDeviceArrived(object sender, EventArgs e)
        {
            Console.WriteLine("Find Device");
        }

        /// <summary>
        /// CurrentBPAGeneration picks the parsers. A 3G device gets polled for its clock to confirm
        /// the connection; a 4G device shows the sync button and the profile picker at once. Both
        /// happen only when the selected profile is saved.
        /// </summary>
        private void BpaHid_SpecifiedDeviceArrived(object sender, EventArgs e)
        {
            this.BPMStatus.HidConnected = true;

            this.BPMStatus.CurrentBPAGeneration = this.bpaHid.CurrentBPAGeneration;

            if (this.BPMStatus.CurrentBPAGeneration == BPAHid.BPAGeneration.BPA3G)
            {
                this.dataParser = new Data3gParser();
                this.deviceInfoParser = new DeviceInfo3gParser();

                this.timerCheckVer_Count = 0;

                if (SelectProfile != null && SelectProfile.IsSaved)
                {
                    // 有選user
                    this.timerCheckVer = new System.Timers.Timer();
                    // System.Timers.Timer raises Elapsed on a thread pool thread. Ticks one to
                    // seven each send ReadDeviceDatetime; the eighth tick stops and clears the
                    // timer, so a silent device gets at most seven requests, one second apart.
                    this.timerCheckVer.Elapsed += (object sender1, ElapsedEventArgs e1) =>
                    {
                        this.timerCheckVer_Count += 1;
                        if (this.timerCheckVer_Count > 7)
                        {
                            this.timerCheckVer.Enabled = false;
                            this.timerCheckVer = null;
                            return;
                        }

                        if (this.bpaHid.BpaProtocol != null && this.BPMStatus.HidConnected)
                        {
                            this.bpaHid.BpaProtocol.ReadDeviceDatetime();
                        }
                    };
                    // The interval is set before Enabled starts the timer, and AutoReset keeps it
                    // firing until a ReadDeviceTime reply or the seventh tick stops it.
                    this.timerCheckVer.Interval = 1000;
                    this.timerCheckVer.Enabled = true;
                    this.timerCheckVer.AutoReset = true;
                }
            }

            if (this.BPMStatus.CurrentBPAGeneration == BPAHid.BPAGeneration.BPA4G)
            {
                this.dataParser = new Data4gParser();
                this.deviceInfoParser = new DeviceInfo4gParser();

                if (SelectProfile != null && SelectProfile.IsSaved)
                {
                    EnableSyncBtn();

                    if (!isShowCreateProfileWindow)
                    {
                        // Queued on the UI thread; the picker receives a copy of allProfile with
                        // the current profile selected and scrolled into view. A Yes answer sends
                        // ReadIdAndVer, which starts the download chain.
                        Dispatcher.BeginInvoke(new Action(delegate ()
                        {
                            ObservableCollection<Profile> profiles = new ObservableCollection<Profile>();
                            foreach (Profile userprofile in allProfile)
                            {
                                profiles.Add(userprofile);
                            }

                            SelectProfileToDownload selectProfileToDownload = new SelectProfileToDownload(profiles);
                            selectProfileToDownload.Owner = this;

                            selectProfileToDownload.DataListView.SelectedItem = SelectProfile;
                            selectProfileToDownload.DataListView.ScrollIntoView(selectProfileToDownload.DataListView.SelectedItem);

                            if (selectProfileToDownload.ShowWindow() == MessageBoxResult.Yes)
                            {
                                if (this.bpaHid.BpaProtocol != null && this.BPMStatus.HidConnected)
                                {
                                    this.bpaHid.BpaProtocol.ReadIdAndVer();
                                    this.time_start = DateTime.Now;
                                }
                            }

                          
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Every database access in this class goes through this, except the migration and the .bak
        /// format probe. It fills in the encrypted path and key by default, and swaps in the plain
        /// path with an empty password when db_encrypt_flag is false.
        /// </summary>
        private void SetSqliteConnectionStringBuilder(SqliteConnectionStringBuilder builder)
        {
            builder.DataSource = db_encrypt_Path;
            builder.Mode = SqliteOpenMode.ReadWriteCreate;
            builder.Password = db_PassWord;
            if (!db_encrypt_flag)
            {
                builder.DataSource = db_Path;
                builder.Password = "";
            }
        }

        /// <summary>
        /// Each reply selects the next command, so one download runs ReadUserIdAndArrVer, SyncTime,
        /// then for 4G ReadDeviceIdAndInfo, and finally ReadData. A null payload is ignored and
        /// sends nothing further.
        /// </summary>
        private void BpaHid_AllDataReceived(object sender, AllDataEventArgs e)
        {
            if (e.AllData == null)
            {
                return;
            }

            currentRawData = e.AllData;

            // The 3G marker says whether this packet answers the ID or the version request, and it
            // is cleared right after, so every packet is classed afresh.
            if (bpaHid.GetBPA3GVerOrIdCmd() == BPAHid.BPA3GVerIdCmd.Id)
            {
                idRawData3g = e.AllData;
            }
            else if (bpaHid.GetBPA3GVerOrIdCmd() == BPAHid.BPA3GVerIdCmd.Ver)
            {
                verRawData3g = e.AllData;
            }
            bpaHid.InitBPA3GVerOrIdCmd();

            currentCmd = e.CurrentCmd;
            foreach (byte rawByte in e.AllData)
            {
                // Add the raw data to the form
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Each byte is appended as two hex digits and a space; 10 shows as "0A ". The
                    // Invoke runs once per byte.
                    tb_rawData.Text += string.Format("{0:X2} ", rawByte);
                }));
            }

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;

                System.Console.WriteLine("Cmd: " + e.CurrentCmd.ToString());

                
                // Commands are matched by the name of the enum value as text.
                if (e.CurrentCmd.ToString()==("ReadDeviceIdAndInfo4G"))
                {
                    DeviceInfo4gParser tmpDeviceInfoParser = this.deviceInfoParser as DeviceInfo4gParser;
                    MicrolifeHid.Decode.Device4g.Device4gDeviceIdAndInfoStruct decodedInfo;
                    // The device ID is uppercased and saved into the profile row before ReadData.
                    // When parsing fails, the ID is not stored, but ReadData is still sent.
                    if (tmpDeviceInfoParser.ParseDeviceIdAndInfo(this.currentRawData, out decodedInfo))
                    {
                        this.SelectProfile.device_id = decodedInfo.DeviceId.ToUpper();

                        SqliteConnectionStringBuilder bpmDbConnectionStringBuilder = new SqliteConnectionStringBuilder();
                        SetSqliteConnectionStringBuilder(bpmDbConnectionStringBuilder);

                        using (IDbConnection cnn = new SqliteConnection(bpmDbConnectionStringBuilder.ToString()))
                        {
                            // The update matches the profile by email and writes every profile
                            // column from SelectProfile.
                            cnn.Execute("update ProfileList set name=@name, gender=@gender,birthday=@birthday,height=@height,weight=@weight,unit_type=@unit_type,sys_threshold=@sys_threshold,dia_threshold=@dia_threshold, date_format =@date_format, time_format =@time_format, morning_range =@morning_range, evening_range =@evening_range, region =@region, device_id =@device_id, auto_clear =@auto_clear, reserve1 =@reserve1, reserve2 =@reserve2, reserve3 =@reserve3, reserve4 =@reserve4, reserve5 =@reserve5, reserve6 =@reserve6  where email =@email", this.SelectProfile);
                            cnn.Close();
                        }
                    }

                    this.bpaHid.BpaProtocol.ReadData(selectedUserIndex);

                }
                else if (e.CurrentCmd.ToString() == ("ReadUserIdAndArrVer"))
                {
                    switch (this.bpaHid.CurrentBPAGeneration)
                    {
                        case BPAHid.BPAGeneration.BPA3G:
                            {
                                DeviceInfo3gParser tmpDeviceInfoParser = this.deviceInfoParser as DeviceInfo3gParser;
                                string userId = string.Empty;

                                DateTime dateTime = DateTime.Now;
                                Console.WriteLine("Time:ReadUserIdAndArrVer  " + (dateTime - this.time_start).TotalMilliseconds.ToString());

                                // Both stored 3G packets must parse for the text to show; SyncTime
                                // is sent either way. The 3G branch replaces the raw text, while
                                // the 4G branch below appends to it.
                                if (tmpDeviceInfoParser.ParseDeviceArrVer(this.verRawData3g, out this.arrVer) &&
                                    tmpDeviceInfoParser.ParseUserID(this.idRawData3g, out userId))
                                {
                                    this.tb_rawData.Text = string.Format(string.Format("Arr ver: {0}, User ID: {1}",
                                        this.arrVer, userId));
                                    System.Console.WriteLine(string.Format(string.Format("Arr ver: {0}, User ID: {1}",
                                        this.arrVer, userId)));
                                }
                            }
                            break;

                        case BPAHid.BPAGeneration.BPA4G:
                            {
                                string userId = string.Empty;
                                // NUL padding and spaces are trimmed from both ends of the 4G user
                                // ID before display.
                                char[] charsToTrim = { '\0', ' ' };

                                DeviceInfo4gParser tmpDeviceInfoParser = this.deviceInfoParser as DeviceInfo4gParser;
                                MicrolifeHid.Decode.Device4g.Device4gUserIdAndVerDataStruct userIdAndVerStruct;
                                MicrolifeHid.Decode.Device4g.ONOFFOption options;
                                if (tmpDeviceInfoParser.ParseUserIdAndVer(this.currentRawData, out userIdAndVerStruct, out options))
                                {
                                    if (userIdAndVerStruct.UserId != null)
                                    {
                                        userId = userIdAndVerStruct.UserId.Trim(charsToTrim);
                                    }

                                    // Only informational: the decoded fields and the enabled
                                    // option flags are written to the raw data box, and nothing
                                    // here is stored.
                                    this.tb_rawData.Text += (string.Format(
                                        string.Format("Arr ver: {0}, Current User: {1}, User ID: {2}, User Age: {3}, " +
                                        "Firmware Ver.: {4}, Total User Number.: {5}, Device Batt: {6}V, Protocol Id: {7}, Current mode: {8}",
                                        userIdAndVerStruct.ArrName, userIdAndVerStruct.UserNumber, userId, userIdAndVerStruct.UserAge,
                                        userIdAndVerStruct.FirmwareVer, userIdAndVerStruct.TotalUserNumber, userIdAndVerStruct.Battery, userIdAndVerStruct.ProtocolId, userIdAndVerStruct.CurrentMode)));

                                    this.tb_rawData.Text += "\n" ;
                                    this.tb_rawData.Text += string.Format("Option:");
                                    this.tb_rawData.Text += "\n";
                                    if (options.DeviceID)
                                    {
                                        this.tb_rawData.Text += (string.Format("DeviceID: ON"));
                                        this.tb_rawData.Text += "\n";
                                    }
                                    if (options.Tubeless)
                                    {
                                        this.tb_rawData.Text += (string.Format("Tubeless: ON"));
                                        this.tb_rawData.Text += "\n";
                                    }
                                    if (options.SingleCycleAfib)
                                    {
                                        this.tb_rawData.Text += (string.Format("SingleCycleAfib: ON"));
                                        this.tb_rawData.Text += "\n";
                                    }
                                    if (options.Ambient)
                                    {
                                        this.tb_rawData.Text += (string.Format("Ambient: ON"));
                                        this.tb_rawData.Text += "\n";
                                    }
                                    if (options.MAM)
                                    {
                                        this.tb_rawData.Text += (string.Format("MAM: ON"));
                                        this.tb_rawData.Text += "\n";
                                    }
                                    if (options.NormalAfib)
                                    {
                                        this.tb_rawData.Text += (string.Format("NormalAfib: ON"));
                                        this.tb_rawData.Text += "\n";

                                    }
                                    if (options.IHB)
                                    {
                                        this.tb_rawData.Text += (string.Format("IHB: ON"));
                                        this.tb_rawData.Text += "\n";
                                    }


                                }
                            }
                            break;
                    }
                    // Sent after both generations, whatever the parse result, so the chain always
                    // goes on to the clock sync.
                    this.bpaHid.BpaProtocol.SyncTime();
                }
                else if (e.CurrentCmd.ToString() == ("SyncTime"))
                {
                    if (this.bpaHid.CurrentBPAGeneration == BPAHid.BPAGeneration.BPA3G)
                    {
                        // A 3G device reports no device ID here, so the stored ID is cleared and
                        // saved before ReadData.
                        this.SelectProfile.device_id = "";

                        SqliteConnectionStringBuilder bpmDbConnectionStringBuilder = new SqliteConnectionStringBuilder();
                        SetSqliteConnectionStringBuilder(bpmDbConnectionStringBuilder);

                        using (IDbConnection cnn = new SqliteConnection(bpmDbConnectionStringBuilder.ToString()))
                        {
                            cnn.Execute("update ProfileList set name=@name, gender=@gender,birthday=@birthday,height=@height,weight=@weight,unit_type=@unit_type,sys_threshold=@sys_threshold,dia_threshold=@dia_threshold, date_format =@date_format, time_format =@time_format, morning_range =@morning_range, evening_range =@evening_range, region =@region, device_id =@device_id, auto_clear =@auto_clear, reserve1 =@reserve1, reserve2 =@reserve2, reserve3 =@reserve3, reserve4 =@reserve4, reserve5 =@reserve5, reserve6 =@reserve6  where email =@email", this.SelectProfile);
                            cnn.Close();
                        }

                        DateTime dateTime = DateTime.Now;
                        Console.WriteLine("Time:SyncTime  " + (dateTime - this.time_start).TotalMilliseconds.ToString());

                        this.bpaHid.BpaProtocol.ReadData(selectedUserIndex);

                    }

                    if (this.bpaHid.CurrentBPAGeneration == BPAHid.BPAGeneration.BPA4G)
                    {
                        (this.bpaHid.BpaProtocol as IBPAProtocol4g).ReadDeviceIdAndInfo();

                    }

                }
                else if (e.CurrentCmd.ToString() == ("ReadData"))
                {

                    DateTime dateTime = DateTime.Now;
                    Console.WriteLine("Time:ReadData  " + (dateTime - this.time_start).TotalMilliseconds.ToString());

                    // allData comes back through the out parameter. A parse failure shows an error
                    // and returns, which ends the download chain without touching the list or the
                    // database.
                    if (!this.dataParser.ParseData(this.currentRawData, this.arrVer, out this.allData))
                    {
                        this.tb_rawData.Text = "Data transfer error!";
                        return;
                    }

                    if (this.allData.Count == 0)
                    {
                        this.tb_rawData.Text = "No data";
                        WpfMessageBox.Show("", LocalizeHelper.GetLocalizedString("No_measurement_data_available", "Strings"), MessageBoxButton.OK, MessageBoxImage.Reminder);
                        return;
                    }
                    // Shown before the duplicate check, so it also appears when every downloaded
                    // reading is already stored.
                    WpfMessageBox.Show("", LocalizeHelper.GetLocalizedString("Measurement_data_downloaded_successfully", "Strings"), MessageBoxButton.OK, MessageBoxImage.USB);

                    // 是否開啟自動清除
                    if (SelectProfile.auto_clear == 1 && Properties.Settings.Default.Region == "Others")
                    {
                        // Automatic clearing needs both auto_clear equal to 1 and the Others
                        // region. The clear command goes out before the readings below are added
                        // to the list and inserted into the database.
                        if (this.bpaHid.CurrentBPAGeneration == BPAHid.BPAGeneration.BPA3G)
                        {
                            (this.bpaHid.BpaProtocol as IBPAProtocol3g).ClearData("123456789ab");
                        }
                        if (this.bpaHid.CurrentBPAGeneration == BPAHid.BPAGeneration.BPA4G)
                        {
                            (this.bpaHid.BpaProtocol as IBPAProtocol4g).ClearData(selectedUserIndex);
                        }
                    }

                    // The source is detached while many readings are added, so the view is not
                    // rebuilt on each Add; it is attached again after the insert.
                    collectionViewSource.Source = null;

                    //一次塞入
                    List<BPM> bpmHelp = new List<BPM>();
                    // bpmHelp gathers only readings not yet in BPMlist, so the batch insert writes
                    // just the new rows.
                    for (int i = 0; i < allData.Count; i++)
                    {

                        // 4G flags are stored as 2 for true and 1 for false. The IHB flag goes
                        // into the pad column.
                        if (this.allData[i] is MicrolifeHid.Decode.BPData4g)
                        {
                            var data4G = this.allData[i] as MicrolifeHid.Decode.BPData4g;

                            {
                                this.tb_rawData.Text +=
                                    (string.Format(
                                        string.Format("   Mode: {0}, Cuff OK= {1}, IHB= {2}, Afib= {3}, {4}{5}",
                                        data4G.MeasurementMode, data4G.Cuffok, data4G.IHB, data4G.Afib, System.Environment.NewLine, System.Environment.NewLine)));


                                int i_measurementMode = (int)data4G.MeasurementMode;

                              
                                int b_cuff_ok = 0;
                                if (data4G.Cuffok)
                                {
                                    b_cuff_ok = 2;
                                }
                                else
                                {
                                    b_cuff_ok = 1;
                                }

                                string b_device_model = "4G";

                                int b_IHB = 0;
                                if (data4G.IHB)
                                {
                                    b_IHB = 2;
                                }
                                else
                                {
                                    b_IHB = 1;
                                }

                                int b_Afib = 0;
                                if (data4G.Afib)
                                {
                                    b_Afib = 2;
                                }
                                else
                                {
                                    b_Afib = 1;
                                }

                                // A time string with "/00/00" in it has no valid month and day, so
                                // the reading is stored with the 1970/01/01 00:00 placeholder,
                                // which the rest of the class treats as "no date".
                                if (this.allData[i].MeasureDateTime.ToString().IndexOf("/00/00") == -1)
                                {
                                    // ParseExact throws FormatException when the device string
                                    // does not match "yyyy/MM/dd HH:mm" exactly.
                                    DateTime combineDate = DateTime.ParseExact(this.allData[i].MeasureDateTime, "yyyy/MM/dd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);
           
                                    // bpm_id is the time as ten digits, two each for year, month,
                                    // day, hour and minute, so two readings in the same minute
                                    // share an id; notes and deletes find rows by bpm_id together
                                    // with accountID.
                                    var data = new BPM(SelectProfile.accountID, SelectProfile.accountID_cloud, combineDate.ToString("yyMMddHHmm", CultureInfo.InvariantCulture), "123456789ab", combineDate.ToString("yyyy.MM.dd HH:mm", CultureInfo.InvariantCulture), (int)this.allData[i].Systole, (int)this.allData[i].Diastole, (int)this.allData[i].Pulse, b_IHB, b_Afib, i_measurementMode, b_cuff_ok, b_device_model, "", "", "", "", "", "", "");

                                    // Contains uses BPM equality; a match skips the reading, so
                                    // downloading the same memory twice adds nothing.
                                    if (BPMlist.Contains(data))
                                    {
                                        System.Console.WriteLine("Contains");
                                        continue;
                                    }
                                    else
                                    {
                                        if (Properties.Settings.Default.Region == "USA")
                                        {
                                            data.Region_USA = true;
                                        }
                                        else
                                        {
                                            data.Region_USA = false;
                                        }

                                        bpmHelp.Add(data);
                                        this.BPMlist.Add(data);

                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        DateTime _dateTimevalue = DateTime.ParseExact("1970/01/01 00:00", "yyyy/MM/dd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);

                                        var data = new BPM(SelectProfile.accountID, SelectProfile.accountID_cloud, _dateTimevalue.ToString("yyMMddHHmm", CultureInfo.InvariantCulture), "123456789ab", _dateTimevalue.ToString("yyyy.MM.dd HH:mm", CultureInfo.InvariantCulture), (int)this.allData[i].Systole, (int)this.allData[i].Diastole, (int)this.allData[i].Pulse, b_IHB, b_Afib, i_measurementMode, b_cuff_ok, b_device_model, "", "", "", "", "", "", "");

                                        if (BPMlist.Contains(data))
                                        {
                                            System.Console.WriteLine("Contains");
                                            continue;
                                        }
                                        else
                                        {
                                            if (Properties.Settings.Default.Region == "USA")
                                            {
                                                data.Region_USA = true;
                                            }
                                            else
                                            {
                                                data.Region_USA = false;
                                            }

                                            bpmHelp.Add(data);
                                            this.BPMlist.Add(data);

                                        }

                                    }
                                    catch (FormatException)
                                    {
                                        Console.WriteLine("{0} is not in the correct format.",
                                                          this.allData[i].MeasureDateTime);
                                    }
                                }
                            }
                        }
                        else if (this.allData[i] is MicrolifeHid.Decode.BPData3g)
                        {
                            var data3G = this.allData[i] as MicrolifeHid.Decode.BPData3g;

                            {
                                // 3G readings store cuff_ok as 0 and the model "3G". AFIB sets the
                                // afib code to 2, PAD sets the pad code to 2, and every other
                                // value leaves both at 1.
                                int i_measurementMode = (int)data3G.MeasurementMode;
                                int i_cuff_ok = 0;
                                String b_device_model = "3G";

                                int i_IHB = 1;
                                int i_Afib = 1;

                                if (data3G.Arr == ArrhythmiaEnum.AFIB)
                                {
                                    i_Afib = 2;
                                }
                                else if (data3G.Arr == ArrhythmiaEnum.PAD)
                                {
                                    i_IHB = 2;
                                }

                                if (this.allData[i].MeasureDateTime.ToString().IndexOf("/00/00") == -1)
                                {
                                    try
                                    {
                                        DateTime combineDate = DateTime.ParseExact(this.allData[i].MeasureDateTime, "yyyy/MM/dd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);

                                        BPM data = new BPM(SelectProfile.accountID, SelectProfile.accountID_cloud, combineDate.ToString("yyMMddHHmm", CultureInfo.InvariantCulture), "123456789ab", combineDate.ToString("yyyy.MM.dd HH:mm", CultureInfo.InvariantCulture), (int)this.allData[i].Systole, (int)this.allData[i].Diastole, (int)this.allData[i].Pulse, i_IHB, i_Afib, i_measurementMode, i_cuff_ok, b_device_model, "", "", "", "", "", "", "");

                                        if (BPMlist.Contains(data))
                                        {
                                            System.Console.WriteLine("Contains");
                                            continue;
                                        }
                                        else
                                        {
                                            if (Properties.Settings.Default.Region == "USA")
                                            {
                                                data.Region_USA = true;
                                            }
                                            else
                                            {
                                                data.Region_USA = false;
                                            }

                                            bpmHelp.Add(data);
                                            this.BPMlist.Add(data);
                                        }
                                    }
                                    catch (FormatException)
                                    {
                                        Console.WriteLine("{0} is not in the correct format.",
                                                          this.allData[i].MeasureDateTime);
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        DateTime combineDate = DateTime.ParseExact("1970/01/01 00:00", "yyyy/MM/dd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);

                                        BPM data = new BPM(SelectProfile.accountID, SelectProfile.accountID_cloud, combineDate.ToString("yyMMddHHmm", CultureInfo.InvariantCulture), "123456789ab", combineDate.ToString("yyyy.MM.dd HH:mm", CultureInfo.InvariantCulture), (int)this.allData[i].Systole, (int)this.allData[i].Diastole, (int)this.allData[i].Pulse, i_IHB, i_Afib, i_measurementMode, i_cuff_ok, b_device_model, "", "", "", "", "", "", "");

                                        if (BPMlist.Contains(data))
                                        {
                                            System.Console.WriteLine("Contains");
                                            continue;
                                        }
                                        else
                                        {
                                            if (Properties.Settings.Default.Region == "USA")
                                            {
                                                data.Region_USA = true;
                                            }
                                            else
                                            {
                                                data.Region_USA = false;
                                            }

                                            bpmHelp.Add(data);
                                            this.BPMlist.Add(data);

                                        }
                                    }
                                    catch (FormatException)
                                    {
                                        Console.WriteLine("{0} is not in the correct format.",
                                                          this.allData[i].MeasureDateTime);
                                    }
                                }
                            }
                        }
                    }

                    // One transaction for the whole batch; the VALUES list depends on the BPMList
                    // column order in the schema.
                    SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
                    SetSqliteConnectionStringBuilder(builder);

                    using (SqliteConnection cnn = new SqliteConnection(builder.ToString()))
                    {
                        cnn.Open();
                        using (SqliteTransaction transaction = cnn.BeginTransaction())
                        {
                            string insertString = "INSERT INTO BPMList VALUES (@accountID,@accountID_cloud,@bpm_id, @user_id, @date, @sys, @dia, @pul, @pad, @afib, @mode, @cuff_ok, @device_model, @note, @reserve1, @reserve2, @reserve3, @reserve4, @reserve5, @reserve6)";

                            cnn.Execute(insertString, bpmHelp, transaction);
                            transaction.Commit();
                        }
                    }

                    // Reattaching lets the view pick up the new items; the date bounds are
                    // recomputed before the refresh so the all-data preset includes them.
                    collectionViewSource.Source = this.BPMlist;

                    BPMlist_CollectionChanged();

                    if (collectionViewSource != null)
                    {
                        RefreshAverage("D");
                    }


                }
                else if (e.CurrentCmd.ToString() == ("ReadDeviceTime"))
                {
                    // The first clock reply ends the 3G polling. The timer is only disabled here,
                    // and its field is left set.
                    if (this.timerCheckVer != null)
                    {
                        this.timerCheckVer.Enabled = false;
                    }

                    EnableSyncBtn();

                    //  只要sync 一次即可
                    if (!isShowCreateProfileWindow)
                    {

                        // Same picker as the 4G arrival path; a Yes answer sends ReadIdAndVer to
                        // start the 3G download chain.
                        Dispatcher.BeginInvoke(new Action(delegate ()
                        {
                            ObservableCollection<Profile> profiles = new ObservableCollection<Profile>();
                            foreach (Profile userprofile in allProfile)
                            {
                                profiles.Add(userprofile);
                            }

                            SelectProfileToDownload selectProfileToDownload = new SelectProfileToDownload(profiles);
                            selectProfileToDownload.Owner = this;

                            selectProfileToDownload.DataListView.SelectedItem = SelectProfile;
                            selectProfileToDownload.DataListView.ScrollIntoView(selectProfileToDownload.DataListView.SelectedItem);

                            if (selectProfileToDownload.ShowWindow() == MessageBoxResult.Yes)
                            {
                                if (this.bpaHid.BpaProtocol != null && this.BPMStatus.HidConnected)
                                {
                                    this.bpaHid.BpaProtocol.ReadIdAndVer();
                                }
                            }
                        }));
                    }
                }
            }));
        }

        public void createNewProfile(string email)
        {
            // Clearing the selection first opens popup2, so it is closed again on the next line.
            SetSelectProfile(null);
            popup2.IsOpen = false;

            // NaN height and weight mean "not entered yet"; SetSelectProfile and the save check
            // both test for it. IsSaved false keeps the device and other tabs locked until the
            // profile is saved.
            Profile newProfile = new Profile();
            newProfile.email = email;
            newProfile.height = Double.NaN;
            newProfile.weight = Double.NaN;
            newProfile.IsSaved = false;

            this.Tabs1.IsEnabled = true;

            // The create and select buttons stay hidden until the profile is saved or deleted,
            // which shows them again.
            btnCreatePatient.Visibility = Visibility.Hidden;
            btnSelectPatient.Visibility = Visibility.Hidden;

            SetSelectProfile(newProfile);
            // The unsaved profile joins allProfile at once, so it appears in the picker before any
            // database row exists.
            allProfile.Add(newProfile);
        }

        // Function for set some data or layout according to SelectProfile;
        public void SetSelectProfile(Profile profile)
        {
            // With null, the stored email is cleared, the formats reset to 0, the view moves to
            // the profile tab (index 2) and the create popup opens. With a profile, its email and
            // formats are stored, and sync is enabled only when a device is connected and the
            // profile is saved.
            if (profile == null)
            {
                this.ini.IniWriteValue("Setting", "SelectProfileMail", "", SettingFilename);
                Global.DateFormat = 0;
                Global.TimeFormat = 0;

                DisableSyncBtn();
                this.Tabs1.SelectedIndex = 2;

                // The tab visuals handler ignores its arguments, so null is passed for both.
                TabItem_MouseLeftButtonDown(null, null);

                heighContents.Text = null;
                weightContents.Text = null;

                Profile_ScrollView.Visibility = Visibility.Hidden;
                btnDeletePatient.Visibility = Visibility.Hidden;
                popup2.IsOpen = true;
            }
            else
            {
                Profile_ScrollView.Visibility = Visibility.Visible;
                btnDeletePatient.Visibility = Visibility.Visible;
                // BPMStatus is still null when the constructor makes its first call here.
                if (this.BPMStatus != null && this.BPMStatus.HidConnected && profile.IsSaved)
                {
                    EnableSyncBtn();
                }
   
                this.ini.IniWriteValue("Setting", "SelectProfileMail", profile.email, SettingFilename);
                Global.DateFormat = profile.date_format;
                Global.TimeFormat = profile.time_format;

                ResetUIDateFormat();
            }

            SelectProfile = profile;

            // Each panel binds to the new profile directly, so changing SelectProfile alone would
            // not update them.
            this.ProfileGrid.DataContext = SelectProfile;
            this.SettingsGrid.DataContext = SelectProfile;
            this.User_StackPanel.DataContext = SelectProfile;
            this.AMComboBoxItem1.DataContext = SelectProfile;
            this.AMComboBoxItem2.DataContext = SelectProfile;
            this.PMComboBoxItem1.DataContext = SelectProfile;
            this.PMComboBoxItem2.DataContext = SelectProfile;

            if (SelectProfile != null && SelectProfile.heightString != null)
            {
                Console.WriteLine("Height " + SelectProfile.heightString);
            }

            // Special Case!
            if (SelectProfile != null)
            {
                // A NaN height leaves the box empty with no binding set; any other value binds the
                // box to heightString, which formats the value.
                if(Double.IsNaN(SelectProfile.height))
                {
                    // 空的不需理會
                    heighContents.Text = null;
                }
                else
                {
                    Binding heighBinding = new Binding();
                    heighBinding.Source = SelectProfile;
                    heighBinding.Path = new PropertyPath("heightString");
                    BindingOperations.SetBinding(this.heighContents, TextBox.TextProperty, heighBinding);
                }

                if (Double.IsNaN(SelectProfile.weight))
                {
                    // 空的不需理會
                    weightContents.Text = null;
                }
                else
                {
                    Binding weightBinding = new Binding();
                    weightBinding.Source = SelectProfile;
                    weightBinding.Path = new PropertyPath("weightString");
                    BindingOperations.SetBinding(this.weightContents, TextBox.TextProperty, weightBinding);
                }
            }
            
            if (SelectProfile != null)
            {
                // The thresholds go to Global and to the graph view model, which keep separate
                // copies.
                Global.sys_Threshold = SelectProfile.sys_threshold;
                Global.dia_Threshold = SelectProfile.dia_threshold;

                bpGraphViewModel.Sys_Threshold = Global.sys_Threshold;
                bpGraphViewModel.Dia_Threshold = Global.dia_Threshold;
            }
            
            // Reloading the readings also reattaches collectionViewSource and recomputes the
            // averages for the new profile.
            LoadBPDataToList();

            if (collectionViewSource != null)
            {
                collectionViewSource.View.Refresh();
            }
        }

        private void btn_help_Click(object sender, RoutedEventArgs e)
        {
            // The help page opens by passing its address to explorer.exe.
            Process.Start("explorer.exe", "https://www.vendor-site.example/support/software-downloads/bpa-support"); 
        }

        private void btn_syncTime_Click(object sender, RoutedEventArgs e)
        {
            // Starts the same chain as the device arrival picker, but only while a device is
            // connected.
            if (this.bpaHid.BpaProtocol != null && this.BPMStatus.HidConnected)
            {
                this.bpaHid.BpaProtocol.ReadIdAndVer();
                this.time_start = DateTime.Now;
            }
        }

        private void btnCreatePatient_Click(object sender, RoutedEventArgs e)
        {
            // The list passed to the dialog holds the email of every profile in memory, unsaved
            // ones included.
            this.allUserProfileMail.Clear();

            foreach (Profile userprofile in allProfile)
            {
                this.allUserProfileMail.Add(userprofile.email);
            }

            CreateProflie.ShowDialog(this.allUserProfileMail, this);

        }

        private void btnDeletePatient_Click(object sender, RoutedEventArgs e)
        {
            if (SelectProfile == null)
            {
                return;
            }

            // The readings and then the profile row are deleted in one transaction, both matched
            // by accountID. The first remaining profile is selected afterwards, or none when the
            // list is empty.
            if (WpfMessageBox.Show(LocalizeHelper.GetLocalizedString("Delete_Profile", "Strings"), LocalizeHelper.GetLocalizedString("Are_you_sure_you_want_to_delete_this_profile", "Strings") + "\n\"" + SelectProfile.email + "\"", MessageBoxButton.YesNo, MessageBoxImage.Delete) == MessageBoxResult.Yes)
            {
                if (SelectProfile != null)
                {
                    allProfile.Remove(SelectProfile);

                    SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
                    SetSqliteConnectionStringBuilder(builder);

                    using (SqliteConnection cnn = new SqliteConnection(builder.ToString()))
                    {
                        cnn.Open();
                        using (SqliteTransaction transaction = cnn.BeginTransaction())
                        {
                            cnn.Execute("DELETE FROM BPMList WHERE accountID = @accountID", SelectProfile, transaction);
                            cnn.Execute("DELETE FROM ProfileList WHERE accountID = @accountID", SelectProfile, transaction);
                            transaction.Commit();
                        }
                        cnn.Close();
                    }
                }

                if (allProfile.Count() > 0)
                {
                    SetSelectProfile(allProfile.FirstOrDefault());
                }
                else
                {
                    SetSelectProfile(null);
                }

                btnSelectPatient.Visibility = Visibility.Visible;
                btnCreatePatient.Visibility = Visibility.Visible;
            }
        }

        private void btnSavePatient_Click(object sender, RoutedEventArgs e)
        {
            if (SelectProfile == null)
            {
                return;
            }

            // Name, gender, height and weight are required; gender -1 and NaN height or weight
            // mean "not entered".
            if (SelectProfile.name == null || SelectProfile.name == "" || SelectProfile.gender == -1 || Double.IsNaN(SelectProfile.height) || Double.IsNaN(SelectProfile.weight))
            {
                WpfMessageBox.Show("", LocalizeHelper.GetLocalizedString("Must_provide_information_to_create_an_User_Profile", "Strings"), MessageBoxButton.OK, MessageBoxImage.Reminder);
                return;
            }

            if (WpfMessageBox.Show(LocalizeHelper.GetLocalizedString("Save", "Strings"), LocalizeHelper.GetLocalizedString("Are_you_sure_you_want_to_archive_this_profile", "Strings") + "\n\"" + SelectProfile.email + "\"", MessageBoxButton.YesNo, MessageBoxImage.Save) == MessageBoxResult.No)
            {
                return;
            }

            if (SelectProfile != null)
            {
                SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
                SetSqliteConnectionStringBuilder(builder);

                using (IDbConnection cnn = new SqliteConnection(builder.ToString()))
                {
                    // An existing email is updated in place. A new one is inserted with a null id,
                    // so SQLite assigns accountID, and that id is read back by email before the
                    // profile is marked saved.
                    if (cnn.Query<Profile>("SELECT * FROM ProfileList WHERE email=@email", SelectProfile).Count() != 0)
                    {
                        string str = "update ProfileList set name=@name, gender=@gender,birthday=@birthday,height=@height,weight=@weight,unit_type=@unit_type,sys_threshold=@sys_threshold,dia_threshold=@dia_threshold, date_format =@date_format, time_format =@time_format, morning_range =@morning_range, evening_range =@evening_range, region =@region, device_id =@device_id, auto_clear =@auto_clear, reserve1 =@reserve1, reserve2 =@reserve2, reserve3 =@reserve3, reserve4 =@reserve4, reserve5 =@reserve5, reserve6 =@reserve6  where email =@email";
                        cnn.Execute(str, SelectProfile);
                    }
                    else
                    {
                        string str = "INSERT INTO ProfileList VALUES (null,@accountID_cloud,@email,@name,@gender,@birthday,@height,@weight,@unit_type,@sys_threshold,@dia_threshold,@date_format,@time_format,@morning_range,@evening_range,@region,@device_id,@auto_clear,@reserve1,@reserve2,@reserve3 ,@reserve4,@reserve5,@reserve6)";
                        cnn.Execute(str, SelectProfile);

                        // Stored so that the email match in the loop below, like the later
                        // LoadProfileFromDB, sees the new profile.
                        SelectProfileMail = SelectProfile.email;

                        foreach (Profile userprofile in cnn.Query<Profile>("SELECT * FROM ProfileList WHERE email=@email", SelectProfile))
                        {
                            if (SelectProfileMail != "" && SelectProfileMail != null && SelectProfileMail == userprofile.email)
                            {
                                SelectProfile.accountID = userprofile.accountID;
                            }
                        }

                        // Save new
                        SelectProfile.IsSaved = true;
                        // Selecting the profile again after IsSaved becomes true enables sync and
                        // reloads its readings, now under the assigned accountID.
                        SetSelectProfile(SelectProfile);

                    }
                    cnn.Close();
                }

                this.Tabs1.IsEnabled = true;

                btnSelectPatient.Visibility = Visibility.Visible;
                btnCreatePatient.Visibility = Visibility.Visible;
            }
        }

        private void btnSaveSetting_Click(object sender, RoutedEventArgs e)
        {
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
            SetSqliteConnectionStringBuilder(builder);

            using (IDbConnection cnn = new SqliteConnection(builder.ToString()))
            {
                // 不可save name / gender / height / weight
                string str = "update ProfileList set unit_type=@unit_type,sys_threshold=@sys_threshold,dia_threshold=@dia_threshold, date_format =@date_format, time_format =@time_format, morning_range =@morning_range, evening_range =@evening_range, region =@region, auto_clear =@auto_clear where email =@email";
                // Only settings columns are written; name, gender, height and weight keep their
                // stored values.
                cnn.Execute(str, SelectProfile);
                cnn.Close();
            }

            // Thresholds and formats take effect at once, and the refresh reapplies the filter and
            // recomputes the averages.
            if (SelectProfile != null)
            {
                Global.sys_Threshold = SelectProfile.sys_threshold;
                Global.dia_Threshold = SelectProfile.dia_threshold;

                bpGraphViewModel.Sys_Threshold = Global.sys_Threshold;
                bpGraphViewModel.Dia_Threshold = Global.dia_Threshold;
            }

            if (collectionViewSource != null)
            {
                collectionViewSource.View.Refresh();
                RefreshAverage("Save Setting");
            }
        }

        private void CoolTabButton_Click(object sender, RoutedEventArgs e)
        {
            var tabItem = Tabs1.SelectedItem as TabItem;
            // Shows the name of the selected tab in a message box.
            MessageBox.Show("This is " + tabItem.Name + " tab");
        }

        private void TabItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each tab header shows its selected image and dark text when its tab is selected, and
            // its plain image and white text otherwise.
            if (this.Tab1.IsSelected)
            {
                this.TabItem1Panel.Background = TableItem1_Selected;
                this.TableItem1_Title.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 89, 87, 87));
            }
            else
            {
                this.TabItem1Panel.Background = TableItem1_Unselected;
                this.TableItem1_Title.Foreground = Brushes.White;
            }
            if (this.Tab2.IsSelected)
            {
                this.TabItem1Pane2.Background = TableItem2_Selected;
                this.TableItem2_Title.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 89, 87, 87));
            }
            else
            {
                this.TabItem1Pane2.Background = TableItem2_Unselected;
                this.TableItem2_Title.Foreground = Brushes.White;
            }

            if (this.Tab3.IsSelected)
            {
                this.TabItem1Pane3.Background = TableItem3_Selected;
                this.TableItem3_Title.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 89, 87, 87));
            }
            else
            {
                this.TabItem1Pane3.Background = TableItem3_Unselected;
                this.TableItem3_Title.Foreground = Brushes.White;
            }
            if (this.Tab4.IsSelected)
            {
                this.TabItem1Pane4.Background = TableItem4_Selected;
                this.TableItem4_Title.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 89, 87, 87));
            }
            else
            {
                this.TabItem1Pane4.Background = TableItem4_Unselected;
                this.TableItem4_Title.Foreground = Brushes.White;
            }

            // Without a saved profile only the profile tab (index 2) may stay selected; any other
            // choice is turned back there with a reminder.
            if (SelectProfile == null || !SelectProfile.IsSaved)
            {
                // 第三頁
                if (this.Tabs1.SelectedIndex != 2)
                {
                    WpfMessageBox.Show("", LocalizeHelper.GetLocalizedString("Please_create_or_select_an_User_Profile", "Strings"), MessageBoxButton.OK, MessageBoxImage.Reminder);
                    this.Tabs1.SelectedIndex = 2;

                    this.TabItem1Panel.Background = TableItem1_Unselected;
                    this.TableItem1_Title.Foreground = Brushes.White;
                    this.TabItem1Pane2.Background = TableItem2_Unselected;
                    this.TableItem2_Title.Foreground = Brushes.White;
                    this.TabItem1Pane3.Background = TableItem3_Selected;
                    this.TableItem3_Title.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 89, 87, 87));
                    this.TabItem1Pane4.Background = TableItem4_Unselected;
                    this.TableItem4_Title.Foreground = Brushes.White;


                    return;
                }
            }
            else
            {
                // 開始編輯檢查是否需要存檔action
                // 第3頁 離開或選其他人
                if (this.Tabs1.SelectedIndex != 2)
                {
                    // Runs on every tab change that leaves the profile tab selected. It compares
                    // the stored row with the profile in memory, then saves or reverts the edits.
                    SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
                    SetSqliteConnectionStringBuilder(builder);

                    using (IDbConnection cnn = new SqliteConnection(builder.ToString()))
                    {
                        foreach (Profile userprofile in cnn.Query<Profile>("SELECT * FROM ProfileList WHERE email=@email", SelectProfile))
                        {
                            // Birthdays compare by date only, and height and weight by their
                            // display strings, so differences hidden by rounding do not count as
                            // edits.
                            if (userprofile.name != SelectProfile.name || userprofile.gender != SelectProfile.gender || userprofile.birthdayDateTime.Date != SelectProfile.birthdayDateTime.Date || userprofile.heightString != SelectProfile.heightString || userprofile.weightString != SelectProfile.weightString)
                            {
                                if (WpfMessageBox.Show("", LocalizeHelper.GetLocalizedString("User_Profile_changed_Save_changes_before_leaving", "Strings"), MessageBoxButton.YesNo, MessageBoxImage.Save) == MessageBoxResult.Yes)
                                {
                                    string str = "update ProfileList set name=@name, gender=@gender,birthday=@birthday,height=@height,weight=@weight,unit_type=@unit_type,sys_threshold=@sys_threshold,dia_threshold=@dia_threshold, date_format =@date_format, time_format =@time_format, morning_range =@morning_range, evening_range =@evening_range, region =@region, device_id =@device_id, auto_clear =@auto_clear, reserve1 =@reserve1, reserve2 =@reserve2, reserve3 =@reserve3, reserve4 =@reserve4, reserve5 =@reserve5, reserve6 =@reserve6  where email =@email";
                                    cnn.Execute(str, SelectProfile);
                                }
                                else
                                {
                                    // undo change
                                    SelectProfile.name = userprofile.name;
                                    SelectProfile.gender = userprofile.gender;
                                    SelectProfile.birthdayDateTime = userprofile.birthdayDateTime;
                                    SelectProfile.weight = userprofile.weight;
                                    SelectProfile.height = userprofile.height;
                                    SelectProfile.heightString = userprofile.heightString;
                                    SelectProfile.weightString = userprofile.weightString;
                                }
                            }
                        }
                        cnn.Close();
                    }
                }

                // 第四頁 離開
                if (this.Tabs1.SelectedIndex != 3)
                {
                    // Same check for the settings fields whenever the settings tab (index 3) is
                    // not the selected one; Yes saves through btnSaveSetting_Click, No copies the
                    // stored values back.
                    SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
                    SetSqliteConnectionStringBuilder(builder);

                    using (IDbConnection cnn = new SqliteConnection(builder.ToString()))
                    {
                        foreach (Profile userprofile in cnn.Query<Profile>("SELECT * FROM ProfileList WHERE email=@email", SelectProfile))
                        {
                            if (userprofile.unit_type != SelectProfile.unit_type || userprofile.sys_threshold != SelectProfile.sys_threshold || userprofile.dia_threshold != SelectProfile.dia_threshold || userprofile.date_format != SelectProfile.date_format || userprofile.time_format != SelectProfile.time_format || userprofile.morning_range != SelectProfile.morning_range || userprofile.evening_range != SelectProfile.evening_range || userprofile.region != SelectProfile.region || userprofile.auto_clear != SelectProfile.auto_clear)
                            {

                                if (WpfMessageBox.Show("", LocalizeHelper.GetLocalizedString("Settings_changed_Save_changes_before_leaving", "Strings"), MessageBoxButton.YesNo, MessageBoxImage.Save) == MessageBoxResult.Yes)
                                {
                                    btnSaveSetting_Click(null, null);
                                }
                                else
                                {
                                    // undo change
                                    SelectProfile.unit_type = userprofile.unit_type;
                                    SelectProfile.sys_threshold = userprofile.sys_threshold;
                                    SelectProfile.dia_threshold = userprofile.dia_threshold;
                                    SelectProfile.date_format = userprofile.date_format;
                                    SelectProfile.time_format = userprofile.time_format;
                                    SelectProfile.morning_range = userprofile.morning_range;
                                    SelectProfile.evening_range = userprofile.evening_range;
                                    SelectProfile.region = userprofile.region;
                                    SelectProfile.auto_clear = userprofile.auto_clear;
                                }
                            }
                        }
                        cnn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Builds display rows from the last download. allData is null before any ReadData reply,
        /// and then the loop condition throws.
        /// </summary>
        private ArrayList BPReadingList()
        {
            ArrayList bpReadingArrayList = new ArrayList();
            for (int i = 0; i < allData.Count; i++)
            {
                bpReadingArrayList.Add(new BPReading(allData[i].MeasureDateTime, allData[i].Systole.ToString(), allData[i].Diastole.ToString(), allData[i].Pulse.ToString()));
            }
            return bpReadingArrayList;
        }

        private string height_TempString ="";

        private void heightxtnumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only typing in the focused box is checked, so text set by bindings or code passes
            // without validation.
            if(!this.heighContents.IsFocused)
            {
                return;
            }

            if (String.IsNullOrEmpty(((TextBox)sender).Text))
            {
                maintainsession = "";
            }
            else
            {
                if (SelectProfile == null)
                {
                    return;
                }

                System.Console.WriteLine("heightxtnumber_TextChanged " + SelectProfile.heightUnitString + "  " + SelectProfile.heightString);

                if (SelectProfile.unit_type == SETTING_UNIT.IMPERICAIL)
                {
                    // Imperial height takes feet, an optional '/', then one or two inch digits
                    // with at most one decimal. "5/10.5" passes, while "5/100" fails and the box
                    // goes back to the last accepted text.
                    Regex r = new Regex("^\\d{1,7}(\\/{1})?(\\d{1,2}(\\.{1}\\d{0,1})?)?$");
                    if (!isDecimalpoint())
                    {
                        r = new Regex("^\\d{1,7}(\\/{1})?(\\d{1,2}(,{1}\\d{0,1})?)?$");
                    }
                    if (r.IsMatch(((TextBox)sender).Text))
                    {
                        maintainsession = ((TextBox)sender).Text;
                        System.Console.WriteLine("Pass" + maintainsession);
                    }
                    else
                    {
                        System.Console.WriteLine("failed" + maintainsession);
                        ((TextBox)sender).Text = maintainsession;
                        ((TextBox)sender).SelectionStart = ((TextBox)sender).Text.Length;
                    }
                }
                else
                {
                    // Metric height takes whole numbers of up to nine digits.
                    Regex r = new Regex("^\\d{0,9}$");
                    if (r.IsMatch(((TextBox)sender).Text))
                    {
                        maintainsession = ((TextBox)sender).Text;
                        System.Console.WriteLine("Pass" + maintainsession);
                    }
                    else
                    {
                        System.Console.WriteLine("failed" + maintainsession);
                        ((TextBox)sender).Text = maintainsession;
                        ((TextBox)sender).SelectionStart = ((TextBox)sender).Text.Length;
                    }
                }
            }

            this.height_TempString = maintainsession;
        }

        private void heighContents_LostFocus(object sender, RoutedEventArgs e)
        {
            // The text is taken before the null check, so height_TempString follows the box even
            // with no profile.
            this.height_TempString = ((TextBox)sender).Text;

            if (SelectProfile == null)
            {
                return;
            }
            System.Console.WriteLine("heighContents_LostFocus " + SelectProfile.heightString);

            if (SelectProfile.unit_type == SETTING_UNIT.IMPERICAIL)
            {
                char c = '/';

                // Without '/', the whole text counts as feet: "6" gives 6 × 12 × 2.54 = 182.88 cm.
                // With '/', feet and inches are split: "5/10" gives (60 + 10) × 2.54 = 177.8 cm.
                // Text that does not parse counts as 0.
                int index = this.height_TempString.IndexOf(c);
                if (index == -1)
                {
                    Double feet;
                    Double.TryParse(((TextBox)sender).Text, out feet);
                    SelectProfile.height = feet * 12 * 2.54;
                }
                if (index != -1)
                {
                    int Foot;
                    int.TryParse(this.height_TempString.Substring(0, index), out Foot);
                    Double Inch;
                    Double.TryParse(this.height_TempString.Substring(index + 1), out Inch);

                    SelectProfile.height = (Foot * 12 + Inch) * 2.54;
                }

            }
            if (SelectProfile.unit_type == SETTING_UNIT.METRIC)
            {
                Double cms;
                // TryParse uses the current culture, which matches the comma or dot accepted while
                // typing. A parse failure gives 0, which passes the check and sets the height to
                // 0.
                Double.TryParse(((TextBox)sender).Text, out cms);
                // 為正值
                if (cms >= 0)
                {
                    ((TextBox)sender).Text.Trim();
                    this.height_TempString = ((TextBox)sender).Text;

                    SelectProfile.height = cms;
                }
                else{
                    ((TextBox)sender).Text = this.height_TempString;
                    ((TextBox)sender).SelectionStart = ((TextBox)sender).Text.Length;
                    System.Console.WriteLine("fail Height" + cms.ToString());
                }

            }

            // The box is bound to heightString again, so it shows the stored value in the
            // profile's unit format.
            Binding heighBinding = new Binding();
            heighBinding.Source = SelectProfile;
            heighBinding.Path = new PropertyPath("heightString");
            BindingOperations.SetBinding(this.heighContents, TextBox.TextProperty, heighBinding);

            if (Double.IsNaN(SelectProfile.height))
            {
                heighContents.Text = "";
            }
        }

        private void weighttxtnumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!this.weightContents.IsFocused)
            {
                return;
            }

            // Empty text clears the remembered value and ends the check, so the box can be
            // emptied.
            if (String.IsNullOrEmpty(((TextBox)sender).Text))
            {
                maintainsession = "";

                return;
            }

            if (SelectProfile == null)
            {
                return;
            }

            // This first pattern is always replaced. Imperial weight allows up to two decimals and
            // metric one, with a comma instead of a dot where the culture uses one.
            Regex r = new Regex("^\\d+(\\/{1}\\d*(\\.?\\d?)?)?$");
            if (SelectProfile.unit_type == SETTING_UNIT.IMPERICAIL)
            {
                r = new Regex("^\\d{1,10}(\\.{1}\\d{0,2})?$");
            }
            else
            {
                r = new Regex("^\\d{1,10}(\\.{1}\\d?)?$");
            }

            if (!isDecimalpoint())
            {
                if (SelectProfile.unit_type == SETTING_UNIT.IMPERICAIL)
                {
                    r = new Regex("^\\d{1,10}(,{1}\\d{0,2})?$");
                }
                else
                {
                    r = new Regex("^\\d{1,10}(,{1}\\d?)?$");
                }
            }

            if (r.IsMatch(((TextBox)sender).Text))
            {
                maintainsession = ((TextBox)sender).Text;
                System.Console.WriteLine("Pass" + maintainsession);
            }
            else
            {
                System.Console.WriteLine("failed" + maintainsession);
                ((TextBox)sender).Text = maintainsession;
                ((TextBox)sender).SelectionStart = ((TextBox)sender).Text.Length;
            }
        }

        private void RefreshAverage(string str)
        {
            System.Console.WriteLine("Global Count " + str);
            // The tag only shows in the console which caller asked for the refresh.
            RefreshAverage();
        }
        private void RefreshAverage()
        {
            // Refresh reruns ShowOnlyTimeRange over BPMlist, so the totals below count only
            // readings inside the current filter. The callers make sure collectionViewSource is
            // set, since the loop below reads its View without a check.
            if (collectionViewSource != null)
            {
                collectionViewSource.View.Refresh();
            }

            Global.Count = Global.Count + 1;
            System.Console.WriteLine("Global Count " + Global.Count.ToString());

            double sumSys = 0.0;
            double sumDia = 0.0;
            double sumPulse = 0.0;
            int afibCount = 0;
            int padCount = 0;
            int count = 0;
            // Tracks the newest reading in the view; when the view holds only placeholders, it
            // ends in 1970 and dashes are shown.
            DateTime MaxDateTime = default(DateTime);
            foreach (BPM b in collectionViewSource.View)
            {
                if (count == 0)
                {
                    MaxDateTime = b.dateTime;
                }
                else
                {
                    if (DateTime.Compare(MaxDateTime, b.dateTime) < 0)
                    {
                        MaxDateTime = b.dateTime;
                    }
                }

                count++;
                sumSys += b.sys;
                sumDia += b.dia;
                sumPulse += b.pul;
                // In the USA region, IHB readings are counted into padCount and no AFIB count is
                // kept.
                if (Properties.Settings.Default.Region == "USA")
                {
                    if (b.Bool_ihb)
                    {
                        padCount++;
                    }
                }
                else
                {
                    if (b.Bool_afib)
                    {
                        afibCount++;
                    }

                    if (b.Bool_pad)
                    {
                        padCount++;
                    }
                }
            }
            viewModelString.totalMeasurements = count;
            if (count != 0)
            {
                // Adding 0.5 before the cast rounds half up: sums of 245 over 2 readings give
                // 122.5 + 0.5, which becomes 123.
                int averageSys = (int)(sumSys / count + 0.5);
                int averageDia = (int)(sumDia / count + 0.5);
                int averagePulse = (int)(sumPulse / count + 0.5);
                viewModelString.averageSys = averageSys;
                viewModelString.averageDia = averageDia;
                viewModelString.averagePulse = averagePulse;
                viewModelString.afibCount = afibCount;
                viewModelString.padCount = padCount;

                viewModelString.lastMeasurementTime = DateToString(MaxDateTime);

                if (Global.DateFormat == SETTING_DATEFORMAT.YEAR_MONTH_DAY)
                {
                    viewModelString.lastMeasurementDate = (MaxDateTime.ToString("yyyy/MM/dd"));
                    if (MaxDateTime.Year == 1970)
                    {
                        viewModelString.lastMeasurementDate = "----/--/--";
                    }
                }
                else if (Global.DateFormat == SETTING_DATEFORMAT.DAY_MONTH_YEAR)
                {
                    viewModelString.lastMeasurementDate = (MaxDateTime.ToString("dd/MM/yyyy"));

                    if (MaxDateTime.Year == 1970)
                    {
                        viewModelString.lastMeasurementDate = "--/--/----";
                    }
                }

                //無日期資料
                if (MaxDateTime.Year == 1970)
                {
                    viewModelString.lastMeasurementTime = "--:--";
                }

                // The graph uses the filtered view as well, without the 1970 placeholders; in this
                // branch the axis keeps its old range when only placeholders are left.
                List<FinancialData> BPdataLists = new List<FinancialData>();
                foreach (BPM b in collectionViewSource.View)
                {
                    if (b.dateTime.Year != 1970)
                    {
                        FinancialData data = new FinancialData();
                        if (Global.DateFormat == SETTING_DATEFORMAT.YEAR_MONTH_DAY)
                        {
                            data.DateString = b.dateTime.ToString("yyyy/MM/dd");

                        }
                        else if (Global.DateFormat == SETTING_DATEFORMAT.DAY_MONTH_YEAR)
                        {
                            data.DateString = b.dateTime.ToString("dd/MM/yyyy");

                        }
                        data.DateString = data.DateString + " ";
                        data.DateString = data.DateString + DateToString(b.dateTime);

                        data.Date = b.dateTime;
                        data.Sys = b.sys;
                        data.Dia = b.dia;
                        data.Pulse = b.pul;

                        BPdataLists.Add(data);
                    }
                }

                bpGraphViewModel.Data = BPdataLists;



                if (BPdataLists.Count > 0)
                {
                    FinancialData BPdataStart = BPdataLists.First();
                    FinancialData BPdataEnd = BPdataLists.Last();

                    bpGraphViewModel.HorizontalAxis_Origin = BPdataStart.Date.Date;
                    bpGraphViewModel.HorizontalAxis_End = BPdataEnd.Date.Date;
                }
            }
            else
            {
                // An empty filter resets every figure and the graph, and the axis collapses to
                // today.
                viewModelString.averageSys = 0;
                viewModelString.averageDia = 0;
                viewModelString.averagePulse = 0;
                viewModelString.afibCount = 0;
                viewModelString.padCount = 0;
                viewModelString.lastMeasurementTime = null;
                viewModelString.lastMeasurementDate = null;

                bpGraphViewModel.Data = null;
                bpGraphViewModel.HorizontalAxis_Origin = System.DateTime.Now.Date;
                bpGraphViewModel.HorizontalAxis_End = System.DateTime.Now.Date;
            }

        }

        private void OnMyComboBoxChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            // The combo index becomes the preset. The custom value -1 comes only from the date
            // picker handlers, so here the dates change only for indices 0 to 2.
            viewModelString.dayRangeIndex = comboBox.SelectedIndex;
            if (viewModelString.dayRangeIndex == 0)
            {
                // Presets 0 and 1 end today at midnight and start 6 or 29 days before it, which
                // gives 7 or 30 inclusive days.
                viewModelString.dayRangeto = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);
                viewModelString.dayRangeFrom = viewModelString.dayRangeto.AddDays(-6.0);
            }
            else if (viewModelString.dayRangeIndex == 1)
            {
                viewModelString.dayRangeto = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);
                viewModelString.dayRangeFrom = viewModelString.dayRangeto.AddDays(-29.0);
            }
            else if (viewModelString.dayRangeIndex == 2)
            {
                // With no readings, the all-data bounds collapse to now.
                if (BPMlist.Count == 0)
                {
                    allDataTo = System.DateTime.Now;
                    allDataFrom = System.DateTime.Now;
                }

                viewModelString.dayRangeto = allDataTo;
                viewModelString.dayRangeFrom = allDataFrom;
            }
            if (collectionViewSource != null)
            {
                RefreshAverage("F");
            }
        }

        private void ShowOnlyTimeRange(object sender, FilterEventArgs e)
        {
            // The upper bound is the last second of dayRangeto's day: a to date at midnight of day
            // D accepts readings until D 23:59:59, and readings at or after the from moment count.
            BPM data = e.Item as BPM;

            if (data != null && viewModelString.timeRangeIndex == 0)
            {
                if(data.dateTime.CompareTo(viewModelString.dayRangeFrom) >= 0 &&
                    data.dateTime.CompareTo(viewModelString.dayRangeto.AddDays(1).AddSeconds(-1)) <= 0
                )
                {
                    e.Accepted = true;
                }
                else
                {
                    e.Accepted = false;
                }

                // With the all-data preset, readings with the 1970 placeholder are always shown;
                // other presets and the morning or evening ranges leave them out.
                if ( viewModelString.dayRangeIndex == 2)
                {
                    if(data.dateTime.Year == 1970)
                    {
                        e.Accepted = true;
                    }
                }
            }
            else if (data != null)
            {
                // Morning is 05:00–10:59 for morning_range_index 0 and 00:00–11:59 for 1; evening
                // is 17:00–22:59 for evening_range_index 0 and 12:00–23:59 for 1. Any other
                // combination hides the reading.
                if (viewModelString.timeRangeIndex == 1 && SelectProfile.morning_range_index == 0)
                {
                    if (data.dateTime.Hour >= 5 && data.dateTime.Hour < 11)
                    {
                        if (data.dateTime.CompareTo(viewModelString.dayRangeFrom) >= 0 &&
                        data.dateTime.CompareTo(viewModelString.dayRangeto.AddDays(1).AddSeconds(-1)) <= 0
                        )
                        {
                            e.Accepted = true;
                        }
                        else
                        {
                            e.Accepted = false;
                        }
                    }
                    else
                        e.Accepted = false;
                }
                else if (viewModelString.timeRangeIndex == 1 && SelectProfile.morning_range_index == 1)
                {
                    if (data.dateTime.Hour >= 0 && data.dateTime.Hour < 12)
                    {
                        if (data.dateTime.CompareTo(viewModelString.dayRangeFrom) >= 0 &&
                        data.dateTime.CompareTo(viewModelString.dayRangeto.AddDays(1).AddSeconds(-1)) <= 0
                        )
                        {
                            e.Accepted = true;
                        }
                        else
                        {
                            e.Accepted = false;
                        }
                    }
                    else
                        e.Accepted = false;
                }
                else if (viewModelString.timeRangeIndex == 2 && SelectProfile.evening_range_index == 0)
                {
                    if ((data.dateTime.Hour >= 17 && data.dateTime.Hour < 23))
                    {
                        if (data.dateTime.CompareTo(viewModelString.dayRangeFrom) >= 0 &&
                        data.dateTime.CompareTo(viewModelString.dayRangeto.AddDays(1).AddSeconds(-1)) <= 0
                        )
                        {
                            e.Accepted = true;
                        }
                        else
                        {
                            e.Accepted = false;
                        }
                    }
                    else
                        e.Accepted = false;
                    }
                else if (viewModelString.timeRangeIndex == 2 && SelectProfile.evening_range_index == 1)
                {
                    if ((data.dateTime.Hour >= 12 && data.dateTime.Hour < 24))
                    {
                        if (data.dateTime.CompareTo(viewModelString.dayRangeFrom) >= 0 &&
                        data.dateTime.CompareTo(viewModelString.dayRangeto.AddDays(1).AddSeconds(-1)) <= 0
                        )
                        {
                            e.Accepted = true;
                        }
                        else
                        {
                            e.Accepted = false;
                        }
                    }
                    else
                        e.Accepted = false;
                }
                else
                    e.Accepted = false;
            }
        }

        private void BPMlist_CollectionChanged()
        {
            // Finds the earliest and latest dated readings, skipping 1970 placeholders. When every
            // reading is a placeholder, allDataFrom and allDataTo keep their previous values.
            bool isFirstWhile = false;
            if (BPMlist.Count() > 0)
            {
                foreach (BPM b in BPMlist)
                {
                    if (b.dateTime.Year == 1970)
                    {
                                    continue;
                    }
                    if (!isFirstWhile)
                    {
                        allDataFrom = b.dateTime;
                        allDataTo = b.dateTime;
                        isFirstWhile = true;
                    }

                    if (DateTime.Compare(allDataTo, b.dateTime) < 0)
                    {
                        allDataTo = b.dateTime;
                    }

                    if (DateTime.Compare(allDataFrom, b.dateTime) > 0)
                    {
                        allDataFrom = b.dateTime;
                    }
                }
                // Only the all-data preset follows the new bounds; other presets and custom ranges
                // keep their dates.
                if (viewModelString.dayRangeIndex == 2)
                {
                    viewModelString.dayRangeto = allDataTo;
                    viewModelString.dayRangeFrom = allDataFrom;
                }
                // All four calendars are limited to the span of the dated readings.
                fromMonthlyCalendar.DisplayDateStart = allDataFrom;
                fromMonthlyCalendar.DisplayDateEnd = allDataTo;
                toMonthlyCalendar.DisplayDateStart = allDataFrom;
                toMonthlyCalendar.DisplayDateEnd = allDataTo;
                //上方3天計算圖表清單
                data_fromMonthlyCalendar.DisplayDateStart = allDataFrom;
                data_fromMonthlyCalendar.DisplayDateEnd = allDataTo;
                data_toMonthlyCalendar.DisplayDateStart = allDataFrom;
                data_toMonthlyCalendar.DisplayDateEnd = allDataTo;
            }
            else
            {
                // With no readings, the range is set to the current moment.
                viewModelString.dayRangeto = DateTime.Now;
                viewModelString.dayRangeFrom = DateTime.Now;
            }
        }

        private void BPMlist_CollectionChanged(object sender,
                          System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Unlike the parameterless version, this one includes placeholder dates and leaves the
            // calendar limits alone.
            if (BPMlist.Count() > 0)
            {
                allDataFrom = BPMlist.First().dateTime;
                allDataTo = BPMlist.First().dateTime;
                foreach (BPM b in BPMlist)
                {
                    if (DateTime.Compare(allDataTo, b.dateTime) < 0)
                    {
                        allDataTo = b.dateTime;
                    }

                    if (DateTime.Compare(allDataFrom, b.dateTime) > 0)
                    {
                        allDataFrom = b.dateTime;
                    }
                }
                if (viewModelString.dayRangeIndex == 2)
                {
                    viewModelString.dayRangeto = allDataTo;
                    viewModelString.dayRangeFrom = allDataFrom;
                }
            }
            else
            {
                viewModelString.dayRangeto = DateTime.Now;
                viewModelString.dayRangeFrom = DateTime.Now;
            }
        }

        private void OnTargetUpdated(object sender, DataTransferEventArgs args)
        {
            CustomTextBox tb = sender as CustomTextBox;

            // Matches the edited note's row by reference, not by BPM equality, so only the exact
            // object bound to the box gets saved.
            foreach (BPM targetTmp in BPMlist)
            {
                if (ReferenceEquals(targetTmp, tb.DataContext))
                {
                    // The write runs on a new thread, so typing is not held up by the database.
                    new Thread(EditDBNote).Start(targetTmp);
                    return;
                }
            }
        }

        /// <summary>
        /// Makes the note writes from those threads run one at a time.
        /// </summary>
        object locker = new object();
        // 更新量測備註
        private void EditDBNote(object item)
        {
            lock(locker)
            {
                SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
                SetSqliteConnectionStringBuilder(builder);

                using (SqliteConnection cnn = new SqliteConnection(builder.ToString()))
                {
                    cnn.Open();
                    using (SqliteTransaction transaction = cnn.BeginTransaction())
                    {
                        // Dapper takes note, bpm_id and accountID from the properties of the boxed
                        // BPM.
                        cnn.Execute("update BPMList set note = @note where bpm_id = @bpm_id and accountID = @accountID", item, transaction: transaction);
                        transaction.Commit();
                    }
                    cnn.Close();
                }
            }
        }

        private void btnSelectPatient_Click(object sender, RoutedEventArgs e)
        {
            // Before the picker opens, unsaved profile edits are checked the same way as when
            // leaving the profile tab: Yes saves the whole row, No reverts the fields in memory.
            if (SelectProfile != null)
            {
                SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
                SetSqliteConnectionStringBuilder(builder);

                using (IDbConnection cnn = new SqliteConnection(builder.ToString()))
                {
                    foreach (Profile userprofile in cnn.Query<Profile>("SELECT * FROM ProfileList WHERE email=@email", SelectProfile))
                    {
                        if (userprofile.name != SelectProfile.name || userprofile.gender != SelectProfile.gender ||
                            userprofile.birthdayDateTime.Date != SelectProfile.birthdayDateTime.Date ||
                            userprofile.heightString != SelectProfile.heightString || userprofile.weightString != SelectProfile.weightString)
                        {
                            if (WpfMessageBox.Show("", LocalizeHelper.GetLocalizedString("User_Profile_changed_Save_changes_before_leaving", "Strings"), MessageBoxButton.YesNo, MessageBoxImage.Save) == MessageBoxResult.Yes)
                            {
                                string str = "update ProfileList set name=@name, gender=@gender,birthday=@birthday,height=@height,weight=@weight,unit_type=@unit_type,sys_threshold=@sys_threshold,dia_threshold=@dia_threshold, date_format =@date_format, time_format =@time_format, morning_range =@morning_range, evening_range =@evening_range, region =@region, device_id =@device_id, auto_clear =@auto_clear, reserve1 =@reserve1, reserve2 =@reserve2, reserve3 =@reserve3, reserve4 =@reserve4, reserve5 =@reserve5, reserve6 =@reserve6  where email =@email";
                                cnn.Execute(str, SelectProfile);
                            }
                            else
                            {
                                // undo change
                                SelectProfile.name = userprofile.name;
                                SelectProfile.gender = userprofile.gender;
                                SelectProfile.birthdayDateTime = userprofile.birthdayDateTime;
                                SelectProfile.weight = userprofile.weight;
                                SelectProfile.height = userprofile.height;
                                SelectProfile.heightString = userprofile.heightString;
                                SelectProfile.weightString = userprofile.weightString;
                            }
                        }
                    }
                    cnn.Close();
                }
            }
            ObservableCollection<Profile> profiles = new ObservableCollection<Profile>();

            foreach (Profile userprofile in allProfile)
            {
                profiles.Add(userprofile);
            }

            SelectProfileToDownload selectProfileToDownload = new SelectProfileToDownload(profiles);
            selectProfileToDownload.Owner = this;

            selectProfileToDownload.DataListView.SelectedItem = SelectProfile;
            selectProfileToDownload.DataListView.ScrollIntoView(selectProfileToDownload.DataListView.SelectedItem);

            // The flag stays set for as long as the modal picker is open, so device events do not
            // open a second one.
            isShowCreateProfileWindow = true;
            selectProfileToDownload.ShowDialog();
            isShowCreateProfileWindow = false;
        }

        private void DateFormatComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectProfile == null)
            {
                return;
            }

            Global.DateFormat = SelectProfile.date_format;
            if (collectionViewSource != null)
            {
                collectionViewSource.View.Refresh();
                RefreshAverage();
            }

            // A new CultureInfo built from the name is writable, unlike the current culture
            // object, so its short date pattern can be changed before it is installed on the
            // thread.
            CultureInfo culture = new CultureInfo((Thread.CurrentThread.CurrentCulture.Name));

            if (Global.DateFormat == SETTING_DATEFORMAT.YEAR_MONTH_DAY)
            {
                culture.DateTimeFormat.ShortDatePattern = "yyyy/MM/dd";
            }
            else if (Global.DateFormat == SETTING_DATEFORMAT.DAY_MONTH_YEAR)
            {
                culture.DateTimeFormat.ShortDatePattern = "dd/MM/yyyy";
            }
            Thread.CurrentThread.CurrentCulture = culture;

            // The calendar texts are rewritten so they show the new pattern straight away.
            fromMonthlyCalendar.Text = viewModelString.dayRangeFrom.ToShortDateString();
            toMonthlyCalendar.Text = viewModelString.dayRangeto.ToShortDateString();
            //上方3天計算圖表清單
            data_fromMonthlyCalendar.Text = viewModelString.dayRangeFrom.ToShortDateString();
            data_toMonthlyCalendar.Text = viewModelString.dayRangeto.ToShortDateString();
    }

        private void TimeFormatComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectProfile == null)
            {
                return;
            }

            // Time labels come from DateToString, so the refresh and recompute are enough to apply
            // the new format.
            Global.TimeFormat = SelectProfile.time_format;
            if (collectionViewSource != null)
            {
                collectionViewSource.View.Refresh();
                RefreshAverage();
            }
        }

        private void Tabs1_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void TabItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private bool IsFileInUse(string fileName)
        {
            FileStream fs = null;
            try
            {
                // FileMode.Create with no sharing: any IOException counts as "in use". When the
                // open succeeds, the existing file is emptied, which is harmless here because the
                // export then overwrites that name.
                fs = File.Open(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                return false;
            }
            catch (System.IO.IOException)
            {
                return true;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
            }
        }

        protected virtual bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
                // Opens the existing file for exclusive writing; IOException, including its
                // FileNotFoundException subtype, counts as locked. Other exception types, such as
                // UnauthorizedAccessException, are not caught.
                stream = file.Open(FileMode.Open, FileAccess.Write, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                stream?.Close();
            }

            //file is not locked
            return false;
        }

        private void CSVGenerator<T>(bool genColumn, string FilePath, List<T> data)
        {
            using (var file = new StreamWriter(FilePath))
            {
                // The public instance properties give both the header row and the column order;
                // each value is written with its default ToString and joined with commas.
                var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);


                if (genColumn)
                {
                    file.WriteLineAsync(String.Join(",", properties.Select(i => i.Name)));
                }
                foreach (var item in data)
                {
                    file.WriteLineAsync(String.Join(",", properties.Select(i => i.GetValue(item))));
                }
            }
        }
        private void btnCSV_Click(object sender, RoutedEventArgs e)
        {
            // 確認報告資料夾存在否
            if (!Directory.Exists(@"C:\VendorApps\BPA+\Report"))
            {
                Directory.CreateDirectory(@"C:\VendorApps\BPA+\Report");
            }

            // The profile name, with any character not allowed in a file name replaced by '_',
            // becomes the start of the report file name.
            String _name = SelectProfile.name;

            //過濾有問題名稱 
            foreach (char invalidFilenameChar in Path.GetInvalidFileNameChars())
            {
                _name = _name.Replace(invalidFilenameChar, '_');
            }

            String save_filename = @"C:\VendorApps\BPA+\Report\";

            // 改為姓名 + 存出檔名
            save_filename += _name;
            save_filename += "_";
            // The timestamp follows the profile's date order; with a DateFormat other than these
            // two, no timestamp is added.
            if (Global.DateFormat == SETTING_DATEFORMAT.YEAR_MONTH_DAY)
            {
                save_filename += System.DateTime.Now.ToString("yyyyMMddHHmm");
            }
            else if (Global.DateFormat == SETTING_DATEFORMAT.DAY_MONTH_YEAR)
            {
                save_filename += System.DateTime.Now.ToString("ddMMyyyyHHmm");

            }

            String temp_string = save_filename;
            int file_name_count = 0;

            Boolean isFindName = false;
            // 略過使用中的檔名
            while (!isFindName)
            {
                // Tries base.csv, then base_1.csv, base_2.csv and so on. A name is taken when the
                // file is missing or can be opened exclusively, so a free existing file is
                // overwritten.
                if (file_name_count == 0)
                {
                    temp_string = save_filename + ".csv";
                }
                else
                {
                    temp_string = save_filename + "_" + file_name_count.ToString() + ".csv";
                }

                if (File.Exists(temp_string))
                {
                    if (IsFileInUse(temp_string))
                    {
                        isFindName = false;
                        file_name_count = file_name_count + 1;
                    }
                    else
                    {
                        isFindName = true;
                    }
                }
                else
                {
                    isFindName = true;
                }
            }
            save_filename = temp_string;

            String _morning_range = "";
            String _evening_range = "";
            if (viewModelString.timeRangeIndex == 1)
            {
                _morning_range = SelectProfile.morning_range;
            }
            if (viewModelString.timeRangeIndex == 2)
            {
                _evening_range = SelectProfile.evening_range;
            }

            String fromTime = "";
            String toTime = "";
            if (Global.DateFormat == SETTING_DATEFORMAT.YEAR_MONTH_DAY)
            {
                fromTime = viewModelString.dayRangeFrom.ToString("yyyy/MM/dd");
                toTime = viewModelString.dayRangeto.ToString("yyyy/MM/dd");
            }
            else if (Global.DateFormat == SETTING_DATEFORMAT.DAY_MONTH_YEAR)
            {
                fromTime = viewModelString.dayRangeFrom.ToString("dd/MM/yyyy");
                toTime = viewModelString.dayRangeto.ToString("dd/MM/yyyy");
            }

            String infoTimeFrom = LocalizeHelper.GetLocalizedString("From", "Strings");
            String infoTimeTo = LocalizeHelper.GetLocalizedString("To", "Strings");
            String infoUserName = LocalizeHelper.GetLocalizedString("User_name", "Strings");
            String infoUserNameString = SelectProfile.name;
            String infoDateOfBirth = LocalizeHelper.GetLocalizedString("DOB", "Strings");
            String infoDateOfBirthString = SelectProfile.birthdayString;
            String infoGender = LocalizeHelper.GetLocalizedString("Gender", "Strings");
            String infoGenderString = SelectProfile.genderString;
            String infoAge = LocalizeHelper.GetLocalizedString("Age", "Strings");
            String infoAgeString = SelectProfile.age.ToString();
            String infoReadings = LocalizeHelper.GetLocalizedString("Readings", "Strings");
            String listDate = LocalizeHelper.GetLocalizedString("Date", "Strings");
            String listTime = LocalizeHelper.GetLocalizedString("Time", "Strings");
            String listSys = LocalizeHelper.GetLocalizedString("SYS", "Strings") + "(" + LocalizeHelper.GetLocalizedString("mmHg", "Strings") + ")";
            String listDia = LocalizeHelper.GetLocalizedString("DIA", "Strings") + "(" + LocalizeHelper.GetLocalizedString("mmHg", "Strings") + ")";
            String listPulse = LocalizeHelper.GetLocalizedString("Pulse", "Strings") + LocalizeHelper.GetLocalizedString("min", "Strings");
            String listIrregular = LocalizeHelper.GetLocalizedString("Irregular_pulse", "Strings");
            String listCuff = LocalizeHelper.GetLocalizedString("Cuff_fit", "Strings");
            String listnote = LocalizeHelper.GetLocalizedString("Notes", "Strings");
            String listMode = LocalizeHelper.GetLocalizedString("Mode", "Strings");
            String standardString_IHB = LocalizeHelper.GetLocalizedString("IHB", "Strings");
            String standardString_AFIB = LocalizeHelper.GetLocalizedString("AFIB", "Strings");
            String standardString_PAD = LocalizeHelper.GetLocalizedString("PAD", "Strings");
            String standardString_AFIBSens = LocalizeHelper.GetLocalizedString("AFIBsens", "Strings");
            String standardString_MAM = LocalizeHelper.GetLocalizedString("MAM", "Strings");

            // Refreshing first makes the rows below match the current filter.
            if (collectionViewSource != null)
            {
                collectionViewSource.View.Refresh();
            }

            Boolean isIHB = false;

            if (Properties.Settings.Default.Region == "USA")
            {
                isIHB = true;
            }

            using (StreamWriter writer = new StreamWriter(save_filename))
            {
                // StreamWriter's default UTF-8 encoding writes no byte order mark, so U+FEFF is
                // written as the first line to mark the file as UTF-8.
                writer.WriteLine("\uFEFF");

                writer.WriteLine(infoUserName + "," + infoUserNameString + "," + infoDateOfBirth + "," + infoDateOfBirthString);
                writer.WriteLine(infoGender + "," + infoGenderString + "," + infoAge + "," + infoAgeString);
                writer.WriteLine(listDate + "," + listTime + "," + listSys + "," + listDia + "," + listPulse + "," + listIrregular + "," + listCuff + "," + listMode + "," + listnote);
                foreach (BPM b in collectionViewSource.View)
                {
                    // Each row starts with date, time, systolic, diastolic and pulse, then adds
                    // irregular, cuff, mode and note cells, each with its own trailing comma.
                    String writerLine = (b.dateString + "," + b.timeString + "," + b.sys + "," + b.dia + "," + b.pul + ",");

                    // USA rows show IHB; other regions show AFIB, PAD or both joined by '/'.
                    if (isIHB)
                    {
                        if (b.Bool_ihb)
                        {
                            writerLine = writerLine + standardString_IHB + ",";
                        }
                        else
                        {
                            writerLine += ",";
                        }
                    }
                    if (!isIHB)
                    {
                        if (b.Bool_afib && b.Bool_pad)
                        {
                            writerLine = writerLine + standardString_AFIB + "/" + standardString_PAD + ",";
                        }
                        else if (b.Bool_afib)
                        {
                            writerLine = writerLine + standardString_AFIB + ",";
                        }
                        else if (b.Bool_pad)
                        {
                            writerLine = writerLine + standardString_PAD + ",";
                        }
                        else
                        {
                            writerLine = writerLine + ",";
                        }
                    }

                    // cuff_ok is compared with the Modelcuff values; a value that matches none of
                    // them adds no cell.
                    if (b.cuff_ok == (int)Modelcuff.Optimal_cuff_fit)
                    {
                        writerLine = writerLine + LocalizeHelper.GetLocalizedString("Optimal_cuff_fit", "Strings") + ",";
                    }
                    if (b.cuff_ok == (int)Modelcuff.Sub_optimal_cuff_fit)
                    {
                        writerLine = writerLine + LocalizeHelper.GetLocalizedString("Sub_optimal_cuff_fit", "Strings") + ",";
                    }
                    if (b.cuff_ok == (int)Modelcuff.None_Show)
                    {
                        writerLine += ",";
                    }
                    // The 3G mode constants are used for readings of both generations. A
                    // single-mode reading shows AFIBsens only outside the USA and when its
                    // features say AFIB was on; a mode outside these four cases adds no cell.
                    switch (b.mode)
                    {
                    case (int)MicrolifeHid.Decode.BPData3g.MeasurementModeEnum.mamAfib:
                            if (isIHB)
                            {
                                writerLine = writerLine + standardString_MAM + ",";
                            }
                            if (!isIHB)
                            {
                                writerLine = writerLine + standardString_MAM + " " + standardString_AFIBSens + ",";
                            }
                            break;
                        case (int)MicrolifeHid.Decode.BPData3g.MeasurementModeEnum.mam:
                            writerLine = writerLine + standardString_MAM + ",";
                            break;
                        case (int)MicrolifeHid.Decode.BPData3g.MeasurementModeEnum.afib:
                            writerLine = writerLine + standardString_AFIBSens + ",";
                            break;
                        case (int)MicrolifeHid.Decode.BPData3g.MeasurementModeEnum.single:
                            String standardString_Afib = "";
                            if (!isIHB)
                            {
                                if (b.Mode_Features == Mode_Features.SinglewithAFIBON)
                                {
                                    standardString_Afib = standardString_AFIBSens;
                                }
                            }

                            writerLine = writerLine + standardString_Afib + ",";

                            break;
                    }
                    // An empty note adds nothing, so such rows end after the mode cell.
                    if (b.note != "")
                    {
                        writerLine = writerLine + (b.note) + ",";
                    }

                    writer.WriteLine(writerLine);
                }
            }
            // The finished file is passed to explorer.exe, which opens it.
            Process.Start("explorer.exe", save_filename);
            popup1.IsOpen = false;
        }
        private void btnPopUpFileMenu_Click(object sender, RoutedEventArgs e)
        {
            popup1.IsOpen = true;
        }

        private void btnPDF_Click(object sender, RoutedEventArgs e)
        {
            // 确认报告资料夹存在否
            if (!Directory.Exists(@"C:\VendorApps\BPA+\Report"))
            {
                Directory.CreateDirectory(@"C:\VendorApps\BPA+\Report");
            }

            // The PDF name is built the same way as the CSV name, with a .pdf extension and the
            // same search for a free numbered name.
            String _name = SelectProfile.name;

            //只过滤有问题名称 
            foreach (char invalidFilenameChar in Path.GetInvalidFileNameChars())
            {
                _name = _name.Replace(invalidFilenameChar, '_');
            }

            String save_filename = @"C:\VendorApps\BPA+\Report\";

            // 改为姓名 + 存出档名
            save_filename += _name;
            save_filename += "_";
            if (Global.DateFormat == SETTING_DATEFORMAT.YEAR_MONTH_DAY)
            {
                save_filename += System.DateTime.Now.ToString("yyyyMMddHHmm");
            }
            else if (Global.DateFormat == SETTING_DATEFORMAT.DAY_MONTH_YEAR)
            {
                save_filename += System.DateTime.Now.ToString("ddMMyyyyHHmm");

            }
            String temp_string = save_filename;
            int file_name_count = 0;

            Boolean isFindName = false;
            // 略过使用中的档名
            while (!isFindName)
            {
                if (file_name_count == 0)
                {
                    temp_string = save_filename + ".pdf";
                }
                else
                {
                    temp_string = save_filename + "_" + file_name_count.ToString() + ".pdf";
                }

                if (File.Exists(temp_string))
                {
                    if (IsFileInUse(temp_string))
                    {
                        isFindName = false;
                        file_name_count = file_name_count + 1;
                    }
                    else
                    {
                        isFindName = true;
                    }
                }
                else
                {
                    isFindName = true;
                }
            }
            save_filename = temp_string;

            CreatePDF createPDF = new CreatePDF();

            if (Properties.Settings.Default.Region == "USA")
            {
                createPDF.Region_USA = true;
            }
            else
            {
                createPDF.Region_USA = false;
            }

            // Only Korean switches the PDF to the Unicode font family, matching PDFGetFont.
            if (LocalizeDictionary.Instance.Culture.Name == "ko-KR")
            {
                createPDF.IsUnicode = true;
            }
            else
            {
                createPDF.IsUnicode = false;
            }

            createPDF.SelectProfile = SelectProfile;

            if (Global.DateFormat == SETTING_DATEFORMAT.YEAR_MONTH_DAY)
            {
                createPDF.infoTimeStart = viewModelString.dayRangeFrom.ToString("yyyy/MM/dd");
                createPDF.infoTimeEnd = viewModelString.dayRangeto.ToString("yyyy/MM/dd");
                // "--:--" is left in lastMeasurementTime only when the newest reading has no date.
                // In that case the range is printed as dashes, with '/' becoming the culture's
                // date separator.
                if (viewModelString.lastMeasurementTime == "--:--")
                {
                    createPDF.infoTimeStart = viewModelString.dayRangeFrom.ToString("----/--/--");
                    createPDF.infoTimeEnd = viewModelString.dayRangeto.ToString("----/--/--");
                }
            }
            else if (Global.DateFormat == SETTING_DATEFORMAT.DAY_MONTH_YEAR)
            {
                createPDF.infoTimeStart = viewModelString.dayRangeFrom.ToString("dd/MM/yyyy");
                createPDF.infoTimeEnd = viewModelString.dayRangeto.ToString("dd/MM/yyyy");
                if (viewModelString.lastMeasurementTime == "--:--")
                {
                    createPDF.infoTimeStart = viewModelString.dayRangeFrom.ToString("--/--/----");
                    createPDF.infoTimeEnd = viewModelString.dayRangeto.ToString("--/--/----");
                }
            }

            createPDF.infoTotalMeas = viewModelString.totalMeasurements.ToString();
            createPDF.infoLastMeasurementsDate = viewModelString.lastMeasurementDate;
            createPDF.infoLastMeasurementsTime = viewModelString.lastMeasurementTime;
            createPDF.valueOfSYS = viewModelString.averageSys.ToString();
            createPDF.valueOfDIA = viewModelString.averageDia.ToString();
            createPDF.valueOfPulse = viewModelString.averagePulse.ToString();
            // The USA report shows the IHB count, which RefreshAverage keeps in padCount; other
            // regions get the AFIB and PAD counts.
            if (createPDF.Region_USA)
            {
                createPDF.valueOfIHB = viewModelString.padCount.ToString();
            }
            else
            {
                createPDF.valueOfAFIB = viewModelString.afibCount.ToString();
                createPDF.valueOfPAD = viewModelString.padCount.ToString();
            }

            createPDF.infoTimeRange = null;
            if (viewModelString.timeRangeIndex == 1)
            {
                createPDF.infoTimeRange = SelectProfile.morning_range;
            }
            if (viewModelString.timeRangeIndex == 2)
            {
                createPDF.infoTimeRange = SelectProfile.evening_range;
            }


            // The PDF is drawn only when the filtered view has readings; with none, no file is
            // created and only the popup closes.
            if (collectionViewSource != null && !collectionViewSource.View.IsEmpty)
            {
                if (collectionViewSource != null)
                {
                    collectionViewSource.View.Refresh();
                }

                List<BPM> DataForPDF = new List<BPM>();

                foreach (BPM b in collectionViewSource.View)
                {
                    DataForPDF.Add(b);
                }

                createPDF.allData = DataForPDF;

                createPDF.filenamepath = save_filename;
                createPDF.DrawPdf();
            }

            popup1.IsOpen = false;
        }

        private void ResetUIDateFormat()
        {
            // Finds the newest reading in the current view and rewrites the last-measurement
            // labels in the active format. Unlike RefreshAverage, it does not replace 1970 dates
            // with dashes.
            if (collectionViewSource != null)
            {
                int count = 0;
                DateTime MaxDateTime = DateTime.MinValue;

                foreach (BPM b in collectionViewSource.View)
                {
                    if (count == 0)
                    {
                        MaxDateTime = b.dateTime;
                    }
                    else
                    {
                        if (DateTime.Compare(MaxDateTime, b.dateTime) < 0)
                        {
                            MaxDateTime = b.dateTime;
                        }
                    }
                    count++;
                }

                if (count != 0)
                {
                    viewModelString.lastMeasurementTime = DateToString(MaxDateTime);

                    if (Global.DateFormat == SETTING_DATEFORMAT.YEAR_MONTH_DAY)
                    {
                        viewModelString.lastMeasurementDate = (MaxDateTime.ToString("yyyy/MM/dd"));
                    }
                    else if (Global.DateFormat == SETTING_DATEFORMAT.DAY_MONTH_YEAR)
                    {
                        viewModelString.lastMeasurementDate = (MaxDateTime.ToString("dd/MM/yyyy"));
                    }
                }
            }

            // Setting the calendar texts below can trigger the date picker handlers, which may
            // turn the preset into custom; restoring the index at the end undoes that.
            int tmpDayRange = viewModelString.dayRangeIndex;

            if (Global.DateFormat == SETTING_DATEFORMAT.YEAR_MONTH_DAY)
            {
                CultureInfo culture = new CultureInfo((Thread.CurrentThread.CurrentCulture.Name));
                culture.DateTimeFormat.ShortDatePattern = "yyyy/MM/dd";

                Thread.CurrentThread.CurrentCulture = culture;
            }
            else if (Global.DateFormat == SETTING_DATEFORMAT.DAY_MONTH_YEAR)
            {
                CultureInfo culture = new CultureInfo((Thread.CurrentThread.CurrentCulture.Name));
                culture.DateTimeFormat.ShortDatePattern = "dd/MM/yyyy";

                Thread.CurrentThread.CurrentCulture = culture;
            }
            // SelectedDate.ToString() formats with the thread culture set just above; an unset
            // date gives an empty string.
            fromMonthlyCalendar.Text = fromMonthlyCalendar.SelectedDate.ToString();
            toMonthlyCalendar.Text = toMonthlyCalendar.SelectedDate.ToString();
            //上方3天計算圖表清單
            data_fromMonthlyCalendar.Text = data_fromMonthlyCalendar.SelectedDate.ToString();
            data_toMonthlyCalendar.Text = data_toMonthlyCalendar.SelectedDate.ToString();

            dobCalendar.Text = dobCalendar.SelectedDate.ToString();

            // 只有設定日期才會刷新日期 >> 所以換DateFormat 要刷新
            if (SelectProfile != null)
            {
                // The birthday is rewritten from the profile, because the calendar refreshes its
                // text only when a date is set.
                dobCalendar.Text = SelectProfile.birthdayDateTime.ToString();
            }

            viewModelString.dayRangeIndex = tmpDayRange;
        }
        private void lvList_Click_1(object sender, RoutedEventArgs e)
        {

            if (e.OriginalSource is GridViewColumnHeader)
            {

                GridViewColumn column = (e.OriginalSource as GridViewColumnHeader).Column;

                if (column != null)
                {
                    string name;

                    // The sort key is the column's binding path, with the date and time text
                    // columns mapped to dateTime. Each click flips the direction of the existing
                    // sort whichever column it belonged to, and an empty sort starts ascending.
                    if (column.DisplayMemberBinding != null)
                    {
                        if ((column.DisplayMemberBinding as Binding).Path.Path != null)
                        {
                            name = (column.DisplayMemberBinding as Binding).Path.Path;

                            if (name == "dateString" || name == "timeString")
                            {
                                name = "dateTime";
                            }

                            SortDescriptionCollection sdc = DataListView.Items.SortDescriptions;
                            ListSortDirection sd = ListSortDirection.Ascending;

                            if (sdc.Count > 0)
                            {
                                SortDescription sd1 = sdc[0];
                                sd = (ListSortDirection)(((int)sd1.Direction + 1) % 2);
                                sdc.Clear();
                            }

                            sdc.Add(new SortDescription(name, sd));
                        }
                    }

                    if (column.Header.Equals(LocalizeHelper.GetLocalizedString("SYS", "Strings")))
                    {
                        SortDescriptionCollection sdc = DataListView.Items.SortDescriptions;
                        ListSortDirection sd = ListSortDirection.Ascending;

                        if (sdc.Count > 0)
                        {
                            SortDescription sd1 = sdc[0];
                            sd = (ListSortDirection)(((int)sd1.Direction + 1) % 2);
                            sdc.Clear();
                        }

                        sdc.Add(new SortDescription("sys", sd));
                    }

                    if (column.Header.Equals(LocalizeHelper.GetLocalizedString("DIA", "Strings")))
                    {
                        SortDescriptionCollection sdc = DataListView.Items.SortDescriptions;
                        ListSortDirection sd = ListSortDirection.Ascending;

                        if (sdc.Count > 0)
                        {
                            SortDescription sd1 = sdc[0];
                            sd = (ListSortDirection)(((int)sd1.Direction + 1) % 2);
                            sdc.Clear();
                        }

                        sdc.Add(new SortDescription("dia", sd));
                    }

                    // Date and Time show their text through a CellTemplate, so they are recognised
                    // by their header as SYS and DIA are.
                    if (column.Header.Equals(LocalizeHelper.GetLocalizedString("Date", "Strings")) || column.Header.Equals(LocalizeHelper.GetLocalizedString("Time", "Strings")))
                    {
                        SortDescriptionCollection sdc = DataListView.Items.SortDescriptions;
                        ListSortDirection sd = ListSortDirection.Ascending;

                        if (sdc.Count > 0)
                        {
                            SortDescription sd1 = sdc[0];
                            sd = (ListSortDirection)(((int)sd1.Direction + 1) % 2);
                            sdc.Clear();
                        }

                        sdc.Add(new SortDescription("dateTime", sd));
                    }
                }
            }
        }

        private void Tab2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops the tab control's own click handling, and the view
            // moves to the profile tab (index 2).
            e.Handled = true;
            Tabs1.SelectedIndex = 2;
        }

        private void weightContents_LostFocus(object sender, RoutedEventArgs e)
        {
            if (SelectProfile == null)
            {
                return;
            }

            // Pounds are converted with 0.45359237: "150" gives about 68.04 kg. Text that does not
            // parse counts as 0.
            if (SelectProfile.unit_type == SETTING_UNIT.IMPERICAIL)
            {
                Double weightpound;
                Double.TryParse(((TextBox)sender).Text, out weightpound);
                SelectProfile.weight = weightpound * 0.45359237;
            }
            // Metric weight is taken only when it parses and is not negative; otherwise the
            // previous weight stays for now.
            if (SelectProfile.unit_type == SETTING_UNIT.METRIC)
            {
                Double weightkg;
                // 可轉數值 且為正值
                if (Double.TryParse(((TextBox)sender).Text, out weightkg) && weightkg >= 0)
                {
                    ((TextBox)sender).Text.Trim();
                    SelectProfile.weight = weightkg;
                }
            }


            // 無法轉數值 轉成 0
            Double _doubletemp = 0.0;
            // Text that does not parse at all, including empty text, sets weight to 0, not NaN, so
            // an emptied box later shows 0.
            if (!Double.TryParse(((TextBox)sender).Text, out _doubletemp))
            {
                SelectProfile.weight = 0;
            }

            // 重新賦值
            Binding weightBinding = new Binding();
            // The box is bound to weightString again, so it shows the stored value in the
            // profile's unit format.
            weightBinding.Source = SelectProfile;
            weightBinding.Path = new PropertyPath("weightString");
            BindingOperations.SetBinding(this.weightContents, TextBox.TextProperty, weightBinding);

            if (Double.IsNaN(SelectProfile.weight))
            {
                weightContents.Text = "";
            }
        }

        private void customTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // OriginalSource is used because the event may come from a TextBox nested inside the
            // control the handler is on.
            TextBox txtBox = e.OriginalSource as TextBox;

            if (txtBox != null)
            {
                // Unselect text
                txtBox.Select(0, 0);
            }
        }

        private void nameContents_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtBox = e.OriginalSource as TextBox;

            if (txtBox != null)
            {
                // Unselect text
                txtBox.Select(0, 0);
            }
        }

        private void customTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // 限制更改後文字寬度，不可超過指定範圍，並且會恢復上次修改後寬度
            PdfSharp.Drawing.XSize userInfoData = gfx.MeasureString(((TextBox)sender).Text, infoFont);
            // Measures the note with infoFont on the measuring page. Text under 480 points wide is
            // accepted and remembered, so it fits the width of the PDF note.
            double pt_unit_useData = PdfSharp.Drawing.XUnit.FromPoint(userInfoData.Width);
            System.Console.WriteLine("TEST " + pt_unit_useData.ToString());

            // 小於最大寬度才限制，大於最大寬度直接還原
            if (pt_unit_useData < 480)
            {
                customTextBoxString = ((TextBox)sender).Text;
            }
            else
            {
                // A too-wide edit restores the last text that fitted and moves the caret one place
                // back. The caret goes to the end when that position lies outside the restored
                // text.
                int SelectionStart_temp = ((TextBox)sender).SelectionStart - 1;

                ((TextBox)sender).Text = customTextBoxString;

                // 避免超出索引
                if (SelectionStart_temp > customTextBoxString.Length || SelectionStart_temp < 0)
                {
                    ((TextBox)sender).SelectionStart = ((TextBox)sender).Text.Length;
                }
                else
                {
                    ((TextBox)sender).SelectionStart = SelectionStart_temp;
                }

            }
        }

        private void CustomTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // The text at focus is the starting point for the width limit.
            customTextBoxString = ((TextBox)sender).Text;
        }

        private void Contents_GotFocus(object sender, RoutedEventArgs e)
        {
            // Both measurement boxes share maintainsession, so it is reset to the text of
            // whichever box receives focus.
            maintainsession = ((TextBox)sender).Text;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link through the shell and marks the navigation handled, so the app does
            // not navigate to it itself.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }

        private string GetImport3G_XMLString(string name_string, int MeasureNodeLists_Count, String SelectProfile_name)
        {
            // Builds the four-line confirmation for an XML import: a found-data line, the patient
            // name from the file, the number of readings, and the target profile name.
            String stringImport3G_1 = LocalizeHelper.GetLocalizedString("BPA_data_found", "Strings") + "\n";
            String stringImport3G_2 = LocalizeHelper.GetLocalizedString("User_Import", "Strings") + " " + name_string + "\n";
            String stringImport3G_3 = LocalizeHelper.GetLocalizedString("Number_of_readings", "Strings") + " " + MeasureNodeLists_Count.ToString() + "\n";
            String stringImport3G_4 = LocalizeHelper.GetLocalizedString("Select_Yes_to_import_data_to_Profile", "Strings") + " " + SelectProfile_name + "\n";

            return stringImport3G_1 + stringImport3G_2 + stringImport3G_3 + stringImport3G_4;
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDlg = new OpenFileDialog();
            // Importing backup file.XML backup.bak
            openFileDlg.Filter = LocalizeHelper.GetLocalizedString("BPA_data_backup", "Strings") + "|*.XML;*.bak";

            if (openFileDlg.ShowDialog() == true)
            {
                System.Console.WriteLine(openFileDlg.FileName);
            }

            // Importing backup from .bak
            System.Console.WriteLine(System.IO.Path.GetExtension(openFileDlg.FileName));
            // A cancelled dialog leaves FileName empty. Its extension is then not ".bak", and the
            // XML branch finds no such file, so nothing happens.
            if (System.IO.Path.GetExtension(openFileDlg.FileName) == ".bak")
            {
                if (WpfMessageBox.Show(LocalizeHelper.GetLocalizedString("Import_data", "Strings"), LocalizeHelper.GetLocalizedString("Import_BPA_data?", "Strings"), MessageBoxButton.YesNo, MessageBoxImage.Save) == MessageBoxResult.Yes)
                {
                    Boolean passwordExpected = false;

                    // The probe opens the backup with System.Data.SQLite and no key; if reading
                    // BPMList throws, the file is taken to be encrypted and the app's key is used.
                    SQLiteConnectionStringBuilder backupConnectionString = new SQLiteConnectionStringBuilder();
                    backupConnectionString.DataSource = openFileDlg.FileName;

                    using (SQLiteConnection cnn = new SQLiteConnection(backupConnectionString.ToString()))
                    {
                        cnn.Open();
                        try
                        {
                            cnn.Query<BPM>("SELECT * FROM BPMList");
                            passwordExpected = false;
                        }
                        catch
                        {
                            passwordExpected = true;
                        }

                        cnn.Close();
                    }

                    SqliteConnectionStringBuilder backupBuilder = new SqliteConnectionStringBuilder();
                    backupBuilder.DataSource = openFileDlg.FileName;
                    if (passwordExpected)
                    {
                        backupBuilder.Password = db_PassWord;
                    }

                    SqliteConnectionStringBuilder localBuilder = new SqliteConnectionStringBuilder();
                    SetSqliteConnectionStringBuilder(localBuilder);

                    using (SqliteConnection localCnn = new SqliteConnection(localBuilder.ToString()))
                    {
                        using (SqliteConnection cnn = new SqliteConnection(backupBuilder.ToString()))
                        {
                            cnn.Open();
                            localCnn.Open();

                            var BPMlist_Temp = cnn.Query<BPM>("SELECT * FROM BPMList");
                            List<BPM> temp_BPMlist = new List<BPM>();
                            foreach (BPM tmp in BPMlist_Temp)
                            {
                                temp_BPMlist.Add(tmp);
                            }
                            // Each backup profile's readings, taken by its backup accountID before any id changes.
                            ILookup<int, BPM> backupBpms = temp_BPMlist.ToLookup(x => x.accountID);

                            // Each backup profile that equals one in memory is merged into the
                            // local profile found by email: its readings move to that local
                            // accountID, and the profile itself is not written.
                            var ProfileList_Temp = cnn.Query<Profile>("SELECT * FROM ProfileList");
                            List<Profile> temp_ProfileList = new List<Profile>();
                            foreach (Profile tmp in ProfileList_Temp)
                            {
                                if (allProfile.Contains(tmp))
                                {
                                    System.Console.WriteLine("find equal profile");

                                    Profile localProfile = allProfile.Find(x => x.email.Equals(tmp.email));

                                    // The lookup returns the same BPM objects that are in
                                    // temp_BPMlist, so changing accountID here also changes the
                                    // rows inserted later. A key with no readings gives an empty
                                    // sequence.
                                    List<BPM> tmpBpms = backupBpms[tmp.accountID].ToList();

                                    foreach (BPM tmpBpm in tmpBpms)
                                    { 
                                        tmpBpm.accountID = localProfile.accountID;
                                    }

                                    tmp.accountID = localProfile.accountID;
                                }
                                else
                                {
                                    temp_ProfileList.Add(tmp);
                                }
                            }

                            //確認不存在users資訊
                            List<int> usedAccountIDs = new List<int>();
                            // Profiles new to this database get the first free accountID counting
                            // up from their backup id. With local ids 1 and 2, a backup profile
                            // with id 1 becomes 3.
                            foreach (Profile profile in allProfile)
                            {
                                usedAccountIDs.Add(profile.accountID);
                            }

                            //修正user編號
                            foreach (Profile tmp in temp_ProfileList)
                            {
                                List<BPM> tmpBpms = backupBpms[tmp.accountID].ToList();

                                while (usedAccountIDs.Contains(tmp.accountID))
                                {
                                    tmp.accountID = tmp.accountID + 1;
                                }

                                // New profiles join allProfile at once; the list is not reloaded
                                // from the database.
                                allProfile.Add(tmp);
                                usedAccountIDs.Add(tmp.accountID);

                                // BPM同時更改
                                foreach (BPM tmpBpm in tmpBpms)
                                { 
                                    tmpBpm.accountID = tmp.accountID;
                                }
                            }

                            //確認不存在oldBPM資訊
                            foreach (BPM localBpm in localCnn.Query<BPM>("SELECT * FROM BPMList"))
                            {
                                // Compared after the id changes above, so a backup reading equal
                                // to a stored one under the new accountID is dropped.
                                if (temp_BPMlist.Contains(localBpm))
                                {
                                    temp_BPMlist.Remove(localBpm);
                                }
                            }

                            foreach (BPM tmp in temp_BPMlist)
                            {
                                if (Properties.Settings.Default.Region == "USA")
                                {
                                    tmp.Region_USA = true;
                                }
                                else
                                {
                                    tmp.Region_USA = false;
                                }
                            }                           

                            // insert data
                            using (SqliteTransaction transaction = localCnn.BeginTransaction())
                            {
                                // REPLACE writes each new profile with its chosen accountID.
                                // Profiles and readings are committed in separate transactions.
                                string insertString = "REPLACE INTO ProfileList VALUES (@accountID,@accountID_cloud,@email,@name,@gender,@birthday,@height,@weight,@unit_type,@sys_threshold,@dia_threshold,@date_format,@time_format,@morning_range,@evening_range,@region,@device_id,@auto_clear,@reserve1,@reserve2,@reserve3 ,@reserve4,@reserve5,@reserve6)";
                                localCnn.Execute(insertString, temp_ProfileList, transaction);

                                transaction.Commit();
                            }

                            using (SqliteTransaction transaction = localCnn.BeginTransaction())
                            {
                                string insertString = "INSERT INTO BPMList VALUES (@accountID,@accountID_cloud,@bpm_id, @user_id, @date, @sys, @dia, @pul, @pad, @afib, @mode, @cuff_ok, @device_model, @note, @reserve1, @reserve2, @reserve3, @reserve4, @reserve5, @reserve6)";
                                localCnn.Execute(insertString, temp_BPMlist, transaction);

                                transaction.Commit();
                            }

                            cnn.Close();
                            localCnn.Close();
                        }

                    }

                    // Reloading shows any imported readings of the current profile and recomputes
                    // everything.
                    LoadBPDataToList();

                    WpfMessageBox.Show("", LocalizeHelper.GetLocalizedString("BPA_data_imported_successfully", "Strings"), MessageBoxButton.OK, MessageBoxImage.Reminder);
                }

                return;
            }

            string filename = openFileDlg.FileName;

            if (File.Exists(filename))
            {
                List<BPM> temp_BPMlist = new List<BPM>();

                XmlDocument doc = new XmlDocument();
                // Without a resolver, external references in the XML are not fetched while the
                // file loads.
                doc.XmlResolver = null;

                doc.Load(filename);
                XmlNodeList MeasureNodeLists = doc.SelectNodes("NewDataSet/MeasureRec");

                XmlNode PatientNodeLists = doc.SelectSingleNode("NewDataSet/Patient");
                // A file with no NewDataSet/Patient node is rejected before anything is read; the
                // patient's given and family names are joined with a comma for the prompt.
                if (PatientNodeLists == null)
                {
                    WpfMessageBox.Show("", "Not compatible with this file.", MessageBoxButton.OK, MessageBoxImage.Reminder);
                    return;
                }
                String name_string = "";
                String lastName = "";
                String firstName = "";

                Console.WriteLine(PatientNodeLists.Name.ToString());
                foreach (XmlNode PatientNodeList in PatientNodeLists.ChildNodes)
                {
                    if (PatientNodeList.Name.ToString() == ("FamilyName"))
                    {
                        lastName = PatientNodeList.InnerText;
                    }

                    if (PatientNodeList.Name.ToString() == ("GivenNames"))
                    {
                        firstName = PatientNodeList.InnerText;
                    }
                }
                name_string = firstName + "," + lastName;
                if (MeasureNodeLists == null || MeasureNodeLists.Count == 0)
                {
                    WpfMessageBox.Show("", LocalizeHelper.GetLocalizedString("No_measurement_data_available", "Strings"), MessageBoxButton.OK, MessageBoxImage.Reminder);
                    return;
                }
                else
                {
                    // The confirmation names SelectProfile, because every imported reading goes to
                    // that profile.
                    if (WpfMessageBox.Show(LocalizeHelper.GetLocalizedString("Import_data", "Strings"), GetImport3G_XMLString(name_string, MeasureNodeLists.Count, SelectProfile.name), MessageBoxButton.YesNo, MessageBoxImage.Save) != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }

                if (MeasureNodeLists != null)
                {
                    foreach (XmlNode MeasureNodeList in MeasureNodeLists)
                    {

                        BPData3g bPMInfo_3g = new BPData3g();

                        bPMInfo_3g.Id = "";
                        bPMInfo_3g.Arr = ArrhythmiaEnum.none;

                        XmlNodeList MeasureNode_childs = MeasureNodeList.ChildNodes;

                        // Every XML reading starts with pad and afib codes of 1, as non-arrhythmia
                        // device readings do, until an Arrhythmia element changes them.
                        int b_pad = 1;
                        int b_afib = 1;

                        foreach (XmlNode MeasureNode_child in MeasureNode_childs)
                        {
                            // Arrhythmia codes: 0 sets both values to 0, 1 and 2 set b_pad, 4 and
                            // 5 set b_afib to 1 and 2. int.Parse throws on text that is not a
                            // number. b_pad is the reading's pad code and b_afib its afib code.
                            if (MeasureNode_child.Name.ToString() == ("Arrhythmia"))
                            {
                                if (int.Parse(MeasureNode_child.InnerText) == 0)
                                {
                                    b_pad = 0;
                                    b_afib = 0;
                                }

                                if (int.Parse(MeasureNode_child.InnerText) == 1)
                                {
                                    b_pad = 1;
                                }
                                if (int.Parse(MeasureNode_child.InnerText) == 4)
                                {
                                    b_afib = 1;
                                }

                                if (int.Parse(MeasureNode_child.InnerText) == 2)
                                {
                                    b_pad = 2;
                                }
                                if (int.Parse(MeasureNode_child.InnerText) == 5)
                                {
                                    b_afib = 2;
                                }
                            }

                            // MAM 0 gives single mode, and any other number gives MAM with AFIB
                            // mode.
                            if (MeasureNode_child.Name.ToString() == ("MAM"))
                            {
                                if (int.Parse(MeasureNode_child.InnerText) == 0)
                                {
                                    bPMInfo_3g.Mam = false;
                                    bPMInfo_3g.MeasurementMode = BPData3g.MeasurementModeEnum.single;
                                }
                                else
                                {
                                    bPMInfo_3g.Mam = true;
                                    bPMInfo_3g.MeasurementMode = BPData3g.MeasurementModeEnum.mamAfib;
                                }
                            }

                            if (MeasureNode_child.Name.ToString() == ("ReadingDate"))
                            {
                                // Convert.ToDateTime reads the date in the current culture; the
                                // escaped slashes then write it with literal '/' so ParseExact
                                // below accepts it.
                                DateTime _dateTime = Convert.ToDateTime(MeasureNode_child.InnerText);
                                bPMInfo_3g.MeasureDateTime = _dateTime.ToString(@"yyyy\/MM\/dd HH:mm", CultureInfo.InvariantCulture);
                            }
                            if (MeasureNode_child.Name.ToString() == ("Pulse"))
                            {
                                bPMInfo_3g.Pulse = int.Parse(MeasureNode_child.InnerText);
                            }
                            if (MeasureNode_child.Name.ToString() == ("Sys"))
                            {
                                bPMInfo_3g.Systole = int.Parse(MeasureNode_child.InnerText);
                            }
                            if (MeasureNode_child.Name.ToString() == ("Dia"))
                            {
                                bPMInfo_3g.Diastole = int.Parse(MeasureNode_child.InnerText);
                            }

                        }

                        int i_measurementMode = (int)bPMInfo_3g.MeasurementMode;
                        int b_cuff_ok = 0;
                        String b_device_model = "3G";

                        // XML readings whose date contains "/00/00" are skipped entirely, with no
                        // placeholder.
                        if (bPMInfo_3g.MeasureDateTime.ToString().IndexOf("/00/00") == -1)
                        {
                            // This exact date is turned into the 1970 placeholder, so it is
                            // treated as "no date".
                            if (bPMInfo_3g.MeasureDateTime == "2000/01/01 00:00")
                            {
                                bPMInfo_3g.MeasureDateTime = "1970/01/01 00:00";
                            }

                            DateTime combineDate = DateTime.ParseExact(bPMInfo_3g.MeasureDateTime, "yyyy/MM/dd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);

                            var data = new BPM(SelectProfile.accountID, SelectProfile.accountID_cloud, combineDate.ToString("yyMMddHHmm", CultureInfo.InvariantCulture),
                                "123456789ab", combineDate.ToString("yyyy.MM.dd HH:mm", CultureInfo.InvariantCulture), bPMInfo_3g.Systole, bPMInfo_3g.Diastole,
                                bPMInfo_3g.Pulse, b_pad, b_afib, i_measurementMode, b_cuff_ok, b_device_model, "", "", "", "", "", "", "");

                            // Contains skips readings already in the list, and only new ones go
                            // into the batch insert.
                            if (BPMlist.Contains(data))
                            {
                                System.Console.WriteLine("Contains");
                                continue;
                            }
                            else
                            {
                                if (Properties.Settings.Default.Region == "USA")
                                {
                                    data.Region_USA = true;
                                }
                                else
                                {
                                    data.Region_USA = false;
                                }

                                temp_BPMlist.Add(data);
                                this.BPMlist.Add(data);
                            }

                        }
                    }

                    SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
                    SetSqliteConnectionStringBuilder(builder);

                    using (SqliteConnection cnn = new SqliteConnection(builder.ToString()))
                    {
                        cnn.Open();
                        using (SqliteTransaction transaction = cnn.BeginTransaction())
                        {
                            string insertString = "INSERT INTO BPMList VALUES (@accountID,@accountID_cloud,@bpm_id, @user_id, @date, @sys, @dia, @pul, @pad, @afib, @mode, @cuff_ok, @device_model, @note, @reserve1, @reserve2, @reserve3, @reserve4, @reserve5, @reserve6)";

                            cnn.Execute(insertString, temp_BPMlist, transaction);
                            transaction.Commit();
                        }
                        cnn.Close();
                    }

                    // Reattaching, recomputing the bounds and refreshing works as in the ReadData
                    // reply.
                    collectionViewSource.Source = this.BPMlist;

                    BPMlist_CollectionChanged();

                    if (collectionViewSource != null)
                    {
                        RefreshAverage("D");
                    }

                    WpfMessageBox.Show("", LocalizeHelper.GetLocalizedString("BPA_data_imported_successfully", "Strings"), MessageBoxButton.OK, MessageBoxImage.Reminder);
                }
            }
        }

        private void Delete_Single_Data_Click(object sender, RoutedEventArgs e)
        {
            if (WpfMessageBox.Show(LocalizeHelper.GetLocalizedString("Delete_data", "Strings"), LocalizeHelper.GetLocalizedString("Confirm_to_delete_data?", "Strings"), MessageBoxButton.YesNo, MessageBoxImage.Delete) == MessageBoxResult.Yes)
            {
                //sender--> Button --> DataContext --> databinding -->BPM dataitem
                BPM dataItem = (sender as Button).DataContext as BPM;

                SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
                SetSqliteConnectionStringBuilder(builder);

                using (SqliteConnection cnn = new SqliteConnection(builder.ToString()))
                {
                    cnn.Open();
                    using (SqliteTransaction transaction = cnn.BeginTransaction())
                    {
                        // Deletes by bpm_id and accountID, so any other row with the same
                        // minute-based id under that account goes too.
                        cnn.Execute("DELETE FROM BPMList where bpm_id = @bpm_id and accountID = @accountID", dataItem, transaction);
                        transaction.Commit();
                    }
                    cnn.Close();
                }

                BPMlist.Remove(dataItem);
                RefreshAverage();
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (DataListView.SelectedItem != null)
            {
                if (WpfMessageBox.Show(LocalizeHelper.GetLocalizedString("Delete_data", "Strings"), LocalizeHelper.GetLocalizedString("Confirm_to_delete_data?", "Strings"), MessageBoxButton.YesNo, MessageBoxImage.Delete) == MessageBoxResult.Yes)
                {
                    // The selection is copied first, because removing items from BPMlist changes
                    // SelectedItems while it would be looped over.
                    int count = DataListView.SelectedItems.Count;
                    BPM[] selectedItems = new BPM[count];

                    int i = 0;
                    foreach (BPM item in DataListView.SelectedItems)
                    {
                        selectedItems[i] = item;
                        i++;
                    }

                    SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
                    SetSqliteConnectionStringBuilder(builder);

                    using (SqliteConnection cnn = new SqliteConnection(builder.ToString()))
                    {
                        cnn.Open();
                        using (SqliteTransaction transaction = cnn.BeginTransaction())
                        {
                            // Every row is deleted in one transaction, and the list items are
                            // removed inside the loop before the commit.
                            for (int j = 0; j < count; j++)
                            {

                                cnn.Execute("DELETE FROM BPMList where bpm_id = @bpm_id and accountID = @accountID", selectedItems[j], transaction);

                                BPMlist.Remove(selectedItems[j]);
                            }
                            transaction.Commit();
                        }
                        cnn.Close();
                    }
                    RefreshAverage();

                }
            }
        }

        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.DefaultExt = ".bak";
            saveFileDialog.Filter = "backup file|*.bak";

            // 設定預設檔名
            if (Global.DateFormat == SETTING_DATEFORMAT.YEAR_MONTH_DAY)
            {
                saveFileDialog.FileName = "BPAPlus_Backup_" + System.DateTime.Now.ToString("yyyyMMddHHmm");
            }
            else if (Global.DateFormat == SETTING_DATEFORMAT.DAY_MONTH_YEAR)
            {
                saveFileDialog.FileName = "BPAPlus_Backup_" + System.DateTime.Now.ToString("ddMMyyyyHHmm");
            }

            if (saveFileDialog.ShowDialog() == true)
            {
                String fileString = saveFileDialog.FileName;
                // The active database file is copied as is, so an encrypted copy keeps its key,
                // and the import probe then detects it as encrypted.
                if (db_encrypt_flag)
                {
                    File.Copy(db_encrypt_Path, fileString, true);
                }
                else
                {
                    File.Copy(db_Path, fileString, true);
                }

                WpfMessageBox.Show("", LocalizeHelper.GetLocalizedString("1_data_file_exported", "Strings"), MessageBoxButton.OK, MessageBoxImage.Reminder);
            }
             
        }
        private void Data_TabItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.Tab_DataList.IsSelected)
            {
                // Each data tab shows its selected or plain image from its own IsSelected state.
                this.Tab_DataList_image.Source = new BitmapImage(new Uri("images/Select button_List_02.png", UriKind.Relative));
            }
            else
            {
                this.Tab_DataList_image.Source = new BitmapImage(new Uri("images/Select button_List_01.png", UriKind.Relative));
            }

            if (this.Tab_DataGraph.IsSelected)
            {
                this.Tab_DataGraph_imgae.Source = new BitmapImage(new Uri("images/Select button_chart_02.png", UriKind.Relative));
            }
            else
            {
                this.Tab_DataGraph_imgae.Source = new BitmapImage(new Uri("images/Select button_chart_01.png", UriKind.Relative));
            }
        }

        private void AMPMComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            // Sets the time-of-day filter: 0 whole day, 1 morning, 2 evening. The hours each uses
            // come from the profile's range indices in ShowOnlyTimeRange.
            viewModelString.timeRangeIndex = comboBox.SelectedIndex;
            if (collectionViewSource != null)
            {
                RefreshAverage("A");
            }
        }
        private void btnAboutButton_Click(object sender, RoutedEventArgs e)
        {
            AboutWindow.ShowDialog(this);
        } 
    }
}
