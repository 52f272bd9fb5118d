/*
 * Holds one user's profile and display settings as a bindable object, raising PropertyChanged from
 * most setters so bound controls refresh. Several setters keep paired values in step: gender
 * drives its label, icon and the isMale and isFemale flags; birthday and birthdayDateTime rewrite
 * each other and recompute age; the blood pressure thresholds and the morning and evening ranges
 * each have an index form that maps both ways. heightString, weightString and the unit labels are
 * computed on read from unit_type, so unit_type's setter raises notices for them. The constructor
 * sets defaults and then picks unit_type, date_format and time_format from the Region entry of an
 * INI file.
 */
using System;
using System.ComponentModel;
using System.Globalization;
namespace BPA
{
    public class Profile : INotifyPropertyChanged, IEquatable<Profile>
    {
		
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for one name. Setters often call it several times, because
        /// computed properties such as heightString or isMale only get re-read by bindings when
        /// their own name is announced.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private int _accountID;   // for local DB
		public int accountID
		{
            get { return _accountID; }
            set { _accountID = value;
                OnPropertyChanged("accountID"); }
		}

        private int _accountID_cloud; // for cloud
        public int accountID_cloud
        {
            get { return _accountID_cloud; }
            set { _accountID_cloud = value;
                OnPropertyChanged("accountID_cloud"); }
        }

        private string _email;
        public string email
        {
            get { return _email; }
            set { _email = value;
                OnPropertyChanged("email"); }
        }

        private string _name;
        public string name
        {
            get { return _name; }
            set { _name = value;
                OnPropertyChanged("name"); }
        }

        /// <summary>
        /// True only when gender is 0. The constructor's gender of -1 makes both isMale and
        /// isFemale false.
        /// </summary>
        public bool isMale
        {
            get
            {
                if (_gender == 0)
                    return true;
                return false;
            }
        }

        public bool isFemale
        {
            get
            {
                if (_gender == 1) return true;
                return false;
            }
        }

        private int _gender;
        public int gender
        {
            get { return _gender; }
            // Only 0 and 1 update the label and icon. Any other value leaves _genderString and
            // _genderImageSource as they were, which is null right after the constructor sets -1,
            // until the constructor later assigns empty strings. All five notices are raised for
            // every value.
            set
            {
                _gender = value;
                if(value == 0)
                {
                    _genderString = LocalizeHelper.GetLocalizedString("Profile_Male");
                    _genderImageSource = @"images\icon_male.png";
                }
                if(value == 1)
                {
                    _genderString = LocalizeHelper.GetLocalizedString("Profile_Female");
                    _genderImageSource = @"images\icon_female.png";
                }
                // isMale, isFemale, genderString and genderImageSource have no notices of their
                // own, so these calls are the only way bound controls learn of the change.
                OnPropertyChanged("genderImageSource");
                OnPropertyChanged("genderString");
                OnPropertyChanged("gender");
                OnPropertyChanged("isFemale");
                OnPropertyChanged("isMale");
            }
        }

        /// <summary>
        /// 資料庫存取用變數，格式為yyyy.MM.dd
        /// </summary>
        private string _birthday;
        public string birthday
        {
            get{ return _birthday; }
            // The text must match yyyy.MM.dd exactly or ParseExact throws. Assigning
            // birthdayDateTime also overwrites _birthday in the same format and recomputes age.
            set
			{
                _birthday = value;
                if(value != "")
                {
                    birthdayDateTime = DateTime.ParseExact(value, "yyyy.MM.dd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);
                }
                else
                {
                    // An empty birthday does not stay empty: the birthdayDateTime setter rewrites
                    // _birthday, so after setting "" the birthday property reads "1970.06.01".
                    birthdayDateTime = new DateTime(1970, 6, 1, 0, 0, 0);
                }
                OnPropertyChanged("birthday");
            }

        }

        public string birthdayString
        {
            get
            {
                // The format comes from the global date setting, not from this profile's
                // date_format. For a birthday of 1985.03.07 this gives "1985/03/07" or
                // "07.03.1985", and any other setting returns the stored "1985.03.07". The slash
                // in the first format is the current culture's date separator. No notice is raised
                // under this name.
                if (BPA.Global.DateFormat == (int)DateFormat.yyyy_MM_dd) return birthdayDateTime.ToString("yyyy/MM/dd");
                else if (BPA.Global.DateFormat == (int)DateFormat.dd_MM_yyyy) return birthdayDateTime.ToString("dd.MM.yyyy");
                else return birthday;
            }
        }

        /// <summary>
        /// The INI reader and the file path are used only by the constructor's region check.
        /// </summary>
        SetupIniIP ini = new SetupIniIP();
        public string SettingFilename = @"C:\VendorApps\BPA+\Setting.ini";

        private double _height;
        /// <summary>
        /// Stored in centimetres: heightString prints it as-is in the metric case and converts from
        /// cm in the other case. The constructor sets NaN, which prints as the culture's NaN symbol
        /// until a real height is set.
        /// </summary>
        public double height
        {
            get { return _height; }
            set { _height = value;
                OnPropertyChanged("heightString");
                OnPropertyChanged("height"); }

        }

        private double _weight;
        /// <summary>
        /// Stored in kilograms; weightString divides by 0.45359237 kg per pound for the other unit.
        /// </summary>
        public double weight
        {
            get { return _weight; }
            set { _weight = value;
                OnPropertyChanged("weightString");
                OnPropertyChanged("weight"); }
        }

        private int _unit_type;
        public int unit_type
        {
            get { return _unit_type; }
            // heightString, weightString and both unit labels are computed from unit_type on read,
            // so they must be announced here or bound text would keep the old units.
            set
            {
                _unit_type = value;
                OnPropertyChanged("unit_type");
                OnPropertyChanged("heightString");
                OnPropertyChanged("heightUnitString");
                OnPropertyChanged("weightString");
                OnPropertyChanged("weightUnitString");
            }
        }

        private int _sys_threshold;
        public int sys_threshold
        {
            get { return _sys_threshold; }
            // The index counts 5-point steps from 115, so the default 135 gives index 4. Integer
            // division truncates toward zero: 137 also gives 4, and 112 gives 0.
            set { _sys_threshold = value;
                _sys_threshold_index = (value - 115) / 5;
                OnPropertyChanged("sys_threshold");
                OnPropertyChanged("sys_threshold_index");
            }
        }

        private int _dia_threshold;
        public int dia_threshold
        {
            get { return _dia_threshold; }
            // Same scheme as sys_threshold but counted from 65, so the default 85 gives index 4.
            set { _dia_threshold = value;
                _dia_threshold_index = (value - 65) / 5;
                OnPropertyChanged("dia_threshold");
                OnPropertyChanged("dia_threshold_index");
            }
        }

        private int _date_format;
        public int date_format
        {
            get { return _date_format; }
            set { _date_format = value;
                OnPropertyChanged("date_format"); }
        }

        private int _time_format;
        public int time_format
        {
            get { return _time_format; }
            set { _time_format = value;
                OnPropertyChanged("time_format"); }
        }

        private int _age;

        private string _morning_range;
        public string morning_range
        {
            get { return _morning_range; }
            // Only these two exact strings set the index. Any other string keeps the previous
            // index while still raising both notices.
            set {
                _morning_range = value;

                if (value == "05:00 - 10:59") _morning_range_index = 0;
                if (value == "00:00 - 11:59") _morning_range_index = 1;

                OnPropertyChanged("morning_range"); 
                OnPropertyChanged("morning_range_index"); 
            }
        }

        private string _evening_range;
        public string evening_range
        {
            get { return _evening_range; }
            // Same as morning_range: other strings leave the index unchanged.
            set { 
                _evening_range = value;

                if (value == "17:00 - 22:59") _evening_range_index = 0;
                if (value == "12:00 - 23:59") _evening_range_index = 1;

                OnPropertyChanged("evening_range");
                OnPropertyChanged("evening_range_index"); 
            }
        }

        private int _region;
        public int region 
        {
            get { return _region; }
            set { _region = value;
                OnPropertyChanged("region");  }
        }

        private string _device_id;
        public string device_id
        {
            get { return _device_id; }
            set { _device_id = value;
                OnPropertyChanged("device_id"); }
        }

        private int _auto_clear;
        public int auto_clear
        {
            get { return _auto_clear; }
            set { _auto_clear = value; 
                OnPropertyChanged("auto_clear"); }
        }

        private string _reserve1;
        public string reserve1
        {
            get { return _reserve1; }
            set { _reserve1 = value; 
                OnPropertyChanged("reserve1"); }
        }

        private string _reserve2;
        public string reserve2
        {
            get { return _reserve2; }
            set { _reserve2 = value; 
                OnPropertyChanged("reserve2"); }
        }

        private string _reserve3;
        public string reserve3
        {
            get { return _reserve3; }
            set { _reserve3 = value; 
                OnPropertyChanged("reserve3"); }
        }

        private string _reserve4;
        public string reserve4
        {
            get { return _reserve4; }
            set { _reserve4 = value; 
                OnPropertyChanged("reserve4"); }
        }

        private string _reserve5;
        public string reserve5
        {
            get { return _reserve5; }
            set { _reserve5 = value; 
                OnPropertyChanged("reserve5"); }
        }

        private string _reserve6;
        public string reserve6
        {
            get { return _reserve6; }
            set 
            { 
                _reserve6 = value; 
                OnPropertyChanged("reserve6"); 
            }
        }

        private DateTime _birthdayDateTime;
        public DateTime birthdayDateTime
        {
            get { return _birthdayDateTime; }
            // _birthday is written to the field, not the property, so the string is not parsed
            // again. The birthday notice is not raised here.
            set {
                _birthdayDateTime = value;
                _birthday = value.ToString("yyyy.MM.dd", CultureInfo.InvariantCulture);

                DateTime today = DateTime.Today;

                // Age is the difference in years, minus one if this year's birthday is still ahead
                // of today.
                int age = today.Year - birthdayDateTime.Year;
                if (birthdayDateTime.Date > today.AddYears(-age)) age--;
                this.age = age;
                OnPropertyChanged("birthdayDateTime");
            }
        }

        private int _sys_threshold_index;
        public int sys_threshold_index
        {
            get { return _sys_threshold_index; }
            // Goes through the sys_threshold setter so both fields and both notices stay in step:
            // index 4 gives 115 + 20 = 135.
            set { sys_threshold = (value * 5) + 115; }
        }

        private int _dia_threshold_index;
        public int dia_threshold_index
        {
            get { return _dia_threshold_index; }
            // Index 4 gives 65 + 20 = 85 through the dia_threshold setter.
            set { dia_threshold = (value * 5) + 65; }
        }

        private int _morning_range_index;
        public int morning_range_index
        {
            get { return _morning_range_index; }
            // For 0 or 1 the morning_range setter runs, sets the same index again and raises both
            // notices. Any other value is stored with no string change and no notice.
            set { _morning_range_index = value;
            if (value == 0) morning_range = "05:00 - 10:59";
            if (value == 1) morning_range = "00:00 - 11:59";
            }
        }

        private int _evening_range_index;
        public int evening_range_index
        {
            get { return _evening_range_index;}
            // Works like morning_range_index; values other than 0 and 1 change only the field.
            set { _evening_range_index = value;
            if (value == 0) evening_range = "17:00 - 22:59";
            if (value == 1) evening_range = "12:00 - 23:59";
            }
        }


        string _genderString;
        public string genderString
        {
            get { return _genderString; }
            // Raises no notice; the gender setter writes the field directly and announces it.
            set { _genderString = value; }
        }

        public int age
        {
            get { return _age; }
            // Normally set by the birthdayDateTime setter rather than by callers.
            set { _age = value;
                OnPropertyChanged("age"); }
        }

        string _heightString;
        public string heightString
        {
            get
            {
                // When unit_type matches neither constant, the getter returns whatever was
                // assigned through the setter, which is null after the constructor.
                if(unit_type == SETTING_UNIT.METRIC)
                {
                    return height.ToString("f0");
                }
                if(unit_type == SETTING_UNIT.IMPERICAIL)
                {
                    // unit_type 0 converts centimetres to feet and inches, written as "ft/in". For
                    // example, 170 cm becomes 5.577 ft, shown as "5/6.9". A fraction of an inch
                    // under 0.05 is shown with no decimal, so 152.4 cm gives "5/0". Inches that round to
                    // 12 carry into the feet, so 182.8 cm gives "6/0".
                    double height_inch = height / 2.54/12.0;
                    int ft = (int)height_inch;
                    double inch = (height_inch - ft) * 12;
                    if (Math.Round(inch, 1) >= 12) { ft++; inch = 0; }
                    if ((inch * 100) % 100 >= 5) return ft.ToString() + "/" + inch.ToString("f1");
                    else
                    return ft.ToString() + "/" + inch.ToString("f0");
                }
                return _heightString;
            }
            set { _heightString = value;
            OnPropertyChanged("heightString"); }
        }

        string _heightUnitString;
        public string heightUnitString
        {
            get
            {
                // Localized unit label chosen from unit_type. Any other unit_type returns the
                // stored value.
                if(unit_type == SETTING_UNIT.IMPERICAIL)
                {
                    return LocalizeHelper.GetLocalizedString("Profile_Unit_ft_inch");
                }
                if(unit_type == SETTING_UNIT.METRIC)
                {
                    return LocalizeHelper.GetLocalizedString("Profile_Unit_cm");
                }
                return _heightUnitString;
            }
            set { _heightUnitString = value;
                OnPropertyChanged("heightUnitString");}
        }

        string _weightString;
        public string weightString
        {
			get
			{
                if(unit_type == SETTING_UNIT.METRIC)
                {
                    // Metric shows one decimal in kg. The other unit converts to pounds with two
                    // decimals, so 70 kg gives "154.32". Any other unit_type returns the stored
                    // string.
                    return weight.ToString("f1");
                }
                if (unit_type == SETTING_UNIT.IMPERICAIL)
                {
                    return (weight / 0.45359237).ToString("f2");
                }
				return _weightString;
			}
            set
            {
				_weightString = value;
                OnPropertyChanged("weightString");
			}
		}

        string _weightUnitString;
        public string weightUnitString
        {
            get 
            {
                if(unit_type == SETTING_UNIT.IMPERICAIL)
                {
                    return LocalizeHelper.GetLocalizedString("Profile_lb");
                }
                if(unit_type == SETTING_UNIT.METRIC)
                {
                    return LocalizeHelper.GetLocalizedString("Profile_kg");
                }
                return _weightUnitString;
            }
            set
            {
                _weightUnitString = value;
                OnPropertyChanged("weightUnitString");
            }
        }

        string _genderImageSource;
        public string genderImageSource
        {
            get { return _genderImageSource; }
            set { _genderImageSource = value; }
        }

        /// <summary>
        /// A plain flag with no change notice; the constructor ends by setting it true.
        /// </summary>
        public bool IsSaved
        {
            get { return _isSaved; }
            set { _isSaved = value; }
        }
        bool _isSaved = false;

		public Profile()
        {
            this.accountID = 0;
            this.accountID_cloud = -1;
            this.email = "";
            this.name = "";
            this.gender = -1;
            this.age = 0;
            this.birthday = "";
            this.height = double.NaN;
            this.weight = double.NaN;
            this.heightString = null;
            this.weightString = null;
            this.unit_type = 0;
            this.sys_threshold = 135;
            this.dia_threshold = 85;
            this.date_format = 0;
            this.time_format = 0;
            this.morning_range = "05:00 - 10:59";
            this.evening_range = "17:00 - 22:59";
            this.region = 0;
            this.device_id = "";
            this.auto_clear = 0;
            this.reserve1 = "";
            this.reserve2 = "";
            this.reserve3 = "";
            this.reserve4 = "";
            this.reserve5 = "";
            this.reserve6 = "";
            this.genderString = "";
            this.genderImageSource = "";
            // A Region of exactly "USA" selects 0 for unit, date and time format. Any other value
            // returned from the INI file selects 1.
            if (ini.IniReadValue("Setting", "Region", SettingFilename) == "USA")
            {
                unit_type = 0;
                date_format = 0;
                time_format = 0;
            }
            else
            {
                unit_type = 1;
                date_format = 1;
                time_format = 1;
            }
            IsSaved = true;
		}

        public bool Equals(Profile other)
        {
            // Two profiles are equal when their email strings match with an ordinal,
            // case-sensitive comparison, so "A@x" and "a@x" differ. other must not be null,
            // because its email is read directly.
            return this.email == other.email;
        }
	}
}
