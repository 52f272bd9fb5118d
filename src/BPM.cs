/*
 * Holds one measurement record that raises change notifications for data binding, along with
 * display strings derived from it. Setters turn the raw integer codes pad, afib, mode and cuff_ok
 * into flags and enum states. Those flags, the device_model text and the Region_USA setting then
 * decide what the irregular-pulse and feature getters return. The date string is parsed into
 * dateTime, and on read dateTime is formatted according to the program-wide Global.DateFormat and
 * Global.TimeFormat. Each setter raises PropertyChanged for its own name and for every derived
 * property that reads it.
 */
using System;
using System.ComponentModel;
using static BPA.Mode_Features;

namespace BPA
{
    /// <summary>
    /// Instances are mutable, and every setter shown raises PropertyChanged even when the new value
    /// equals the old one.
    /// </summary>
    internal class BPM : INotifyPropertyChanged, IEquatable<BPM>
    {
        /// <summary>
        /// Starts false, so both constructors map mode with the non-USA table; setting Region_USA
        /// afterwards remaps it.
        /// </summary>
        private bool _region_USA = false;

        private int _accountID;
        private int _accountID_cloud;
        private string _bpm_id;
        private string _user_id;
        private string _date;
        private int _sys;
        private int _dia;
        private int _pul;
        private int _pad;
        private int _afib;
        private int _mode;
        private int _cuff_ok;
        private string _device_model;
        private string _note;
        private string _reserve1;
        private string _reserve2;
        private string _reserve3;
        private string _reserve4;
        private string _reserve5;
        private string _reserve6;
        private DateTime _dateTime;

        //dateTime 自定義方式時，自己組回去的字串(配合自定義方式)
        private string _dateString;
        //timeString時間格式，配合時間格式「12小時制」、「24小時制」
        private string _timeString;

        /// <summary>
        /// Chosen by the mode setter and possibly overridden by the Mode_Features getter; the
        /// Region_USA setter rebuilds it from _mode.
        /// </summary>
        private Mode_Features mode_Features;
        private Mode_CuffOK mode_CuffOK;

        /// <summary>
        /// Two records are equal when both account IDs, user_id, dateTime, sys, dia and pul all
        /// match. bpm_id, note, device_model, the flags and the reserve fields are ignored, so two
        /// records that differ only in note compare equal.
        /// </summary>
        public bool Equals(BPM other)
        {
            return this._accountID == other.accountID
                && this._accountID_cloud == other.accountID_cloud
                && this._user_id == other.user_id
                && this._dateTime == other._dateTime
                && this._sys == other._sys
                && this._dia == other._dia
                && this._pul == other._pul;
        }
        public int accountID
        {
            get { return _accountID; }
            set
            {
                _accountID = value;
                OnPropertyChanged("accountID");
            }
        }
        public bool Region_USA
        {
            get { return _region_USA; }
            set
            {
                _region_USA = value;
                // Assigning mode its own value reruns the mode setter's region branch, so
                // mode_Features follows the new region. irregularString is notified because every
                // flag getter checks the region.
                mode = _mode;
                OnPropertyChanged("Region_USA");
                OnPropertyChanged("irregularString");
            }
        }
        public int accountID_cloud
        {
            get { return _accountID_cloud; }
            set
            {
                _accountID_cloud = value;
                OnPropertyChanged("accountID_cloud");
            }
        }
        public string bpm_id
        {
            get { return _bpm_id; }
            set
            {
                _bpm_id = value;
                OnPropertyChanged("bpm_id");
            }
        }
        public string user_id
        {
            get { return _user_id; }
            set
            {
                _user_id = value;
                OnPropertyChanged("user_id");
            }
        }
        public string date
        {
            get { return _date; }
            set
            {
                _date = value;
                // An empty string skips parsing and leaves dateTime unchanged. Any other value
                // must match yyyy.MM.dd HH:mm exactly: 2021.03.05 14:07 becomes 5 March 2021 14:07
                // local time. A mismatched or null value throws from ParseExact after _date has
                // already been stored.
                if (value != "") this.dateTime = DateTime.ParseExact(value, "yyyy.MM.dd HH:mm", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeLocal);
                OnPropertyChanged("date");
            }
        }
        public int sys
        {
            get { return _sys; }
            set
            {
                _sys = value;
                OnPropertyChanged("sys");
            }
        }
        public int dia
        {
            get { return _dia; }
            set
            {
                _dia = value;
                OnPropertyChanged("dia");
            }
        }
        public int pul
        {
            get { return _pul; }
            set
            {
                _pul = value;
                OnPropertyChanged("pul");
            }
        }
        public int pad
        {
            get { return _pad; }
            set
            {
                _pad = value;
                // Only code 2 raises the flag; any other code leaves Bool_pad as it was, so a
                // later pad of 0 does not clear it.
                if (value == 2)
                {
                    this.Bool_pad = true;
                }
                OnPropertyChanged("pad");
                OnPropertyChanged("irregularString");
            }
        }
        public int afib
        {
            get { return _afib; }
            set
            {
                _afib = value;
                // Same rule as pad: code 2 sets Bool_afib and other codes never clear it. The
                // Mode_Features and Bool_pad getters also read afib on each access.
                if (value == 2)
                {
                    this.Bool_afib = true;
                }
                OnPropertyChanged("afib");
                OnPropertyChanged("irregularString");
            }
        }
        public int mode
        {
            get { return _mode; }
            set
            {
                _mode = value;
                // Codes 0 to 3 each pick a feature set. In the USA, codes 0 and 1 share one value
                // and codes 2 and 3 share another; elsewhere, codes 1 and 3 pick the AFIB-on
                // variants. A code outside 0 to 3 keeps the previous mode_Features.
                if (Region_USA)
                {
                    if (value == 0) mode_Features = SinglewithAFIBNon;
                    if (value == 1) mode_Features = SinglewithAFIBNon;
                    if (value == 2) mode_Features = MAMWithAFIBNon;
                    if (value == 3) mode_Features = MAMWithAFIBNon;
                }
                else
                {
                    if (value == 0) mode_Features = SinglewithAFIBOFF;
                    if (value == 1) mode_Features = SinglewithAFIBON;
                    if (value == 2) mode_Features = MAMwithAFIBOFF;
                    if (value == 3) mode_Features = MAMwithAFIBON;
                }

                OnPropertyChanged("mode");
            }
        }
        public int cuff_ok
        {
            get { return _cuff_ok; }
            set
            {
                _cuff_ok = value;

                // Codes 0, 1 and 2 map to Not_Available, Fail and OK; any other code keeps the
                // previous Mode_CuffOK. cuff_okString reads the raw code, not this enum, which is
                // why it is notified as well.
                if (value == 0)
                {
                    this.Mode_CuffOK = Mode_CuffOK.Not_Available;
                }
                if (value == 1)
                {
                    this.Mode_CuffOK = Mode_CuffOK.Fail;
                }
                if (value == 2)
                {
                    this.Mode_CuffOK = Mode_CuffOK.OK;
                }

                OnPropertyChanged("cuff_ok");
                OnPropertyChanged("cuff_okString");
            }
        }
        public string device_model
        {
            get { return _device_model; }
            set
            {
                _device_model = value;
                OnPropertyChanged("device_model");
                // irregularString is notified here because the Bool_pad getter compares
                // device_model with 4G.
                OnPropertyChanged("irregularString");
            }
        }
        public string note
        {
            get { return _note; }
            set
            {
                _note = value;
                OnPropertyChanged("note");
            }
        }
        public string reserve1
        {
            get { return _reserve1; }
            set
            {
                _reserve1 = value;
                OnPropertyChanged("reserve1");
            }
        }
        public string reserve2
        {
            get { return _reserve2; }
            set
            {
                _reserve2 = value;
                OnPropertyChanged("reserve2");
            }
        }
        public string reserve3
        {
            get { return _reserve3; }
            set
            {
                _reserve3 = value;
                OnPropertyChanged("reserve3");
            }
        }
        public string reserve4
        {
            get { return _reserve4; }
            set
            {
                _reserve4 = value;
                OnPropertyChanged("reserve4");
            }
        }
        public string reserve5
        {
            get { return _reserve5; }
            set
            {
                _reserve5 = value;
                OnPropertyChanged("reserve5");
            }
        }
        public string reserve6
        {
            get { return _reserve6; }
            set
            {
                _reserve6 = value;
                OnPropertyChanged("reserve6");
            }
        }

        public DateTime dateTime
        {
            get { return _dateTime; }
            set
            {
                _dateTime = value;
                // dateString and timeString are computed from _dateTime for formats 0 and 1, so
                // bindings to them must refresh too.
                OnPropertyChanged("dateString");
                OnPropertyChanged("timeString");
                OnPropertyChanged("dateTime");
            }
        }

        public string dateString
        {
            get
            {
                // A dateTime in the year 1970 is shown as dashes instead of a date. In yyyy/MM/dd
                // the slash is the .NET date-separator placeholder, so the current culture's
                // separator is printed, while the dotted format uses literal dots. Any other
                // DateFormat returns the text last stored through the setter.
                if (Global.DateFormat == SETTING_DATEFORMAT.YEAR_MONTH_DAY)
                {
                    //yyyy/mm/dd
                    if (this._dateTime.Year == 1970) return "----/--/--";
                    return _dateTime.ToString("yyyy/MM/dd");
                }
                if (Global.DateFormat == SETTING_DATEFORMAT.DAY_MONTH_YEAR)
                {
                    //dd.mm.yyyy
                    if (this._dateTime.Year == 1970) return ("--.--.----");
                    return _dateTime.ToString("dd.MM.yyyy");
                }
                return _dateString;
            }
            set
            {
                _dateString = value;
                OnPropertyChanged("dateString");
            }
        }
        public string timeString
        {
            get
            {
                // The year-1970 check runs before any time format is applied.
                if (_dateTime.Year == 1970) return "--:--";
                if (Global.TimeFormat == 0)
                {
                    // Some cultures have an empty AM/PM designator, so tt yields nothing, and the
                    // prefix is then built from the hour. For example, 14:05 gives PM 02:05 and
                    // 00:30 gives AM 12:30. Otherwise the culture's own designator leads.
                    if (_dateTime.ToString("tt") == "")
                    {
                        if (_dateTime.Hour < 12) return "AM " + _dateTime.ToString("hh:mm");
                        return "PM " + _dateTime.ToString("hh:mm");
                    }
                    else
                    {
                        return _dateTime.ToString("tt hh:mm");
                    }
                }
                if (Global.TimeFormat == 1) //24小時制
                {
                    return _dateTime.ToString("HH:mm");
                }
                // Time formats other than 0 and 1 fall back to the stored _timeString.
                return _timeString;
            }
            set
            {
                _timeString = value;
                OnPropertyChanged("timeString");
            }
        }

        public Mode_Features Mode_Features
        {
            get
            {
                // Outside the USA, a record with mode 0, afib 2 and device_model 3G is switched to
                // SinglewithAFIBON on read, and the field keeps that value whatever the mode
                // setter chose. device_model must be non-null when this getter runs.
                if (this.mode == 0 && this.afib == 2 && device_model.Equals("3G")) {
                    if (!Region_USA) {
                        mode_Features = SinglewithAFIBON;
                    }
                }
                return this.mode_Features;
            }
            set
            {
                this.mode_Features = value;
                OnPropertyChanged("Mode_Features");
            }
        }



        private bool bool_afib = false;
        public bool Bool_afib
        {
            get
            {
                // In the USA this always reports false, but the stored flag is kept and shows
                // again if Region_USA turns false.
                if (Region_USA) {
                    return false;
                }
                return bool_afib;
            }
            set
            {
                bool_afib = value;
                OnPropertyChanged("Bool_afib");
                OnPropertyChanged("irregularString");
            }
        }
        private bool bool_pad = false;
        public bool Bool_pad
        {
            get
            {
                if (Region_USA) {
                    return false;
                }
                // Outside the USA, afib 2 on a 4G device forces the stored flag on during the
                // read, and it stays on even if afib changes later.
                if (afib == 2 && device_model.Equals("4G")) {
                    bool_pad = true;
                }
                return bool_pad;
            }
            set
            {
                bool_pad = value;
                OnPropertyChanged("Bool_pad");
                OnPropertyChanged("irregularString");
            }
        }
        private bool bool_ihb = false;
        public bool Bool_ihb
        {
            get
            {
                // Outside the USA this is always false; in the USA it reports the flag that pad
                // code 2 sets, so the IHB text follows pad.
                if (!Region_USA) {
                    return false;
                }
                return bool_pad;
            }
            set
            {
                bool_pad = value;
                OnPropertyChanged("Bool_ihb");
                OnPropertyChanged("irregularString");
            }
        }
        /// <summary>
        /// The irregular-pulse text of the list and the PDF, worded as btnCSV_Click words that
        /// column: IHB in the USA; AFIB, PAD or AFIB/PAD elsewhere; empty otherwise.
        /// </summary>
        public string irregularString
        {
            get
            {
                // The combined AFIB and PAD check must come before the single checks, or AFIB
                // alone would be returned for a record that has both flags.
                if (Region_USA)
                {
                    return Bool_ihb ? LocalizeHelper.GetLocalizedString("IHB", "Strings") : "";
                }
                if (Bool_afib && Bool_pad)
                {
                    return LocalizeHelper.GetLocalizedString("AFIB", "Strings") + "/" + LocalizeHelper.GetLocalizedString("PAD", "Strings");
                }
                if (Bool_afib) return LocalizeHelper.GetLocalizedString("AFIB", "Strings");
                if (Bool_pad) return LocalizeHelper.GetLocalizedString("PAD", "Strings");
                return "";
            }
        }

        /// <summary>
        /// The cuff-fit text, worded as btnCSV_Click words that column; empty for None_Show.
        /// </summary>
        public string cuff_okString
        {
            get
            {
                // Compares the raw cuff_ok code with the Modelcuff values; a code matching neither
                // gives empty text.
                if (cuff_ok == (int)Modelcuff.Optimal_cuff_fit) return LocalizeHelper.GetLocalizedString("Optimal_cuff_fit", "Strings");
                if (cuff_ok == (int)Modelcuff.Sub_optimal_cuff_fit) return LocalizeHelper.GetLocalizedString("Sub_optimal_cuff_fit", "Strings");
                return "";
            }
        }

        public Mode_CuffOK Mode_CuffOK
        {
            get { return mode_CuffOK; }
            set
            {
                mode_CuffOK = value;
                OnPropertyChanged("Mode_CuffOK");
            }
        }


        public string SettingFilename = @"C:\Contoso\BPA+\Setting.ini";
        /// <summary>
        /// Field initialisers run in each constructor, so every record creates its own SetupIniIP.
        /// </summary>
        SetupIniIP ini = new SetupIniIP();

        /// <summary>
        /// Flags and enums are reset first, then each value goes through its setter so every code
        /// is mapped. Region_USA is still false at this point, so mode uses the non-USA table. Date
        /// must be empty or in yyyy.MM.dd HH:mm form, otherwise construction throws.
        /// </summary>
        public BPM(int AccountID, int AccountID_cloud, string Bpm_id, string User_id, string Date, int Sys, int Dia, int Pul, int Pad, int Afib, int Mode, int Cuff_ok, string Device_model, string Note,
            string Reserve1, string Reserve2, string Reserve3, string Reserve4, string Reserve5, string Reserve6)
        {
            this.Bool_afib = false;
            this.Bool_pad = false;
            this.Mode_CuffOK = Mode_CuffOK.Not_Available;
            this.Mode_Features = Mode_Features.SinglewithAFIBOFF;

            this.accountID = AccountID;
            this.accountID_cloud = AccountID_cloud;
            this.bpm_id = Bpm_id;
            this.user_id = User_id;
            this.date = Date;
            this.sys = Sys;
            this.dia = Dia;
            this.pul = Pul;
            this.pad = Pad;
            this.device_model = Device_model;
            this.afib = Afib;
            this.mode = Mode;
            this.cuff_ok = Cuff_ok;
            this.note = Note;

            this.reserve1 = Reserve1;
            this.reserve2 = Reserve2;
            this.reserve3 = Reserve3;
            this.reserve4 = Reserve4;
            this.reserve5 = Reserve5;
            this.reserve6 = Reserve6;


            // For code 2 these flags end up true; for any other code they stay false from the
            // reset at the top.
            if (this.afib == 2)
            {
                this.Bool_afib = true;
            }

            if (this.pad == 2)
            {
                this.Bool_pad = true;
            }
        }

        /// <summary>
        /// The empty date skips parsing, so dateTime keeps DateTime's default in year 1, not 1970,
        /// and a year-first dateString prints 0001/01/01 rather than dashes.
        /// </summary>
        public BPM()
        {
            this.accountID = 0;
            this.accountID_cloud = 0;
            this.bpm_id = "";
            this.user_id = "";
            this.date = "";
            this.sys = 0;
            this.dia = 0;
            this.pul = 0;
            this.pad = 0;
            this.afib = 0;
            this.mode = 0;
            this.cuff_ok = 0;
            this.device_model = "";
            this.note = "";
            this.reserve1 = "";
            this.reserve2 = "";
            this.reserve3 = "";
            this.reserve4 = "";
            this.reserve5 = "";
            this.reserve6 = "";
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached. Property names are passed as
        /// plain strings, so renaming a property also means updating every call that names it.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
