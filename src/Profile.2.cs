using System;
using System.ComponentModel;

namespace BPA
{
    /// <summary>
    /// Bindable user profile. Height is stored in centimetres and weight in kilograms.
    /// Unit-dependent display strings are computed from these values on each read.
    /// </summary>
    public class Profile : INotifyPropertyChanged, IEquatable<Profile>
    {
        public string StettingFilename = "C:\\Vallerix\\BPA+\\Setting.ini";
        SetupIniIP ini = new SetupIniIP();

        public Profile()
        {
            accountID = 0;
            accountID_cloud = -1;
            email = "";
            name = "";
            gender = -1;
            age = 0;
            // Setting birthday to an empty string sets birthdayDateTime to a 1970-06-01
            // placeholder, and age is computed from it. This overwrites the age assigned just
            // above.
            birthday = "";
            // NaN marks height and weight as not yet entered. The string fields are only returned
            // when unit_type is neither 0 nor 1.
            height = Double.NaN;
            weight = Double.NaN;
            heightString = null;
            weightString = null;
            unit_type = 0;
            sys_threshold = 135;
            dia_threshold = 85;
            date_format = 0;
            time_format = 0;
            morning_range = "05:00 - 10:59";
            evening_range = "17:00 - 22:59";
            region = 0;
            device_id = "";
            auto_clear = 0;
            reserve1 = "";
            reserve2 = "";
            reserve3 = "";
            reserve4 = "";
            reserve5 = "";
            reserve6 = "";
            genderString = "";
            genderImageSource = "";
            // Only the exact value "USA" selects imperial units and format 0. Any other returned
            // value selects metric and format 1.
            if (ini.IniReadValue("Setting", "Region", StettingFilename) == "USA")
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
            // A newly built profile starts as saved. No setter here changes this flag.
            IsSaved = true;
        }

        int _accountID;
        public int accountID
        {
            get
            {
                return _accountID;
            }
            set
            {
                _accountID = value;
                OnPropertyChanged("accountID");
            }
        }

        int _accountID_cloud;
        public int accountID_cloud
        {
            get
            {
                return _accountID_cloud;
            }
            set
            {
                _accountID_cloud = value;
                OnPropertyChanged("accountID_cloud");
            }
        }

        string _email;
        public string email
        {
            get
            {
                return _email;
            }
            set
            {
                _email = value;
                OnPropertyChanged("email");
            }
        }

        string _name;
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged("name");
            }
        }

        int _gender;
        string _genderString;
        string _genderImageSource;
        public int gender
        {
            get
            {
                return _gender;
            }
            set
            {
                _gender = value;
                // Values other than 0 or 1, such as the default -1, leave the previous text and
                // icon unchanged.
                if (value == 0)
                {
                    _genderString = LocalizeHelper.GetLocalizedString("Male", "Strings", false);
                    _genderImageSource = @"images\icon_male.png";
                }
                if (value == 1)
                {
                    _genderString = LocalizeHelper.GetLocalizedString("Female", "Strings", false);
                    _genderImageSource = @"images\icon_female.png";
                }
                OnPropertyChanged("genderImageSource");
                OnPropertyChanged("genderString");
                OnPropertyChanged("gender");
            }
        }

        string _birthday;
        public string birthday
        {
            get
            {
                return _birthday;
            }
            set
            {
                _birthday = value;

                // Non-empty text must match yyyy.MM.dd exactly, or ParseExact throws. Null is not
                // caught here and is also passed to ParseExact.
                if (value != "")
                {
                    birthdayDateTime = DateTime.ParseExact(value, "yyyy.MM.dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeLocal);
                }
                else
                {
                    birthdayDateTime = new DateTime(1970, 6, 1, 0, 0, 0);
                }
                OnPropertyChanged("birthday");
            }
        }

        DateTime _birthdayDateTime;
        public DateTime birthdayDateTime
        {
            get
            {
                return _birthdayDateTime;
            }
            set
            {
                _birthdayDateTime = value;
                // Writes the backing field rather than the birthday property. Going through
                // birthday would re-parse and call this setter again without end.
                this._birthday = value.ToString("yyyy.MM.dd");
                DateTime today = DateTime.Today;
                // Year difference, minus one if this year's birthday is still ahead. For someone
                // born on 15 June, on 14 June 44 years later: 44 becomes 43.
                int age = today.Year - birthdayDateTime.Year;
                if (birthdayDateTime.Date > today.AddYears(-age))
                {
                    age--;
                }
                this.age = age;
                OnPropertyChanged("birthdayDateTime");
            }
        }

        int _age;
        public int age
        {
            get
            {
                return _age;
            }
            set
            {
                _age = value;
                OnPropertyChanged("age");
            }
        }

        public string birthdayString
        {
            get
            {
                // The global setting decides the format here, not this profile's date_format. Any
                // other value returns the stored yyyy.MM.dd text.
                if (Global.DateFormat == 0)
                {
                    return birthdayDateTime.ToString("yyyy/MM/dd");
                }
                if (Global.DateFormat == 1)
                {
                    return birthdayDateTime.ToString("dd/MM/yyyy");
                }
                return birthday;
            }
        }

        double _height;
        string _heightString;
        string _heightUnitString;
        public double height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
                // heightString is derived from height, so bound text is told to refresh as well.
                OnPropertyChanged("heightString");
                OnPropertyChanged("height");
            }
        }

        public string heightString
        {
            get
            {
                if (unit_type == 1)
                {
                    // Whole centimetres, so 175.6 shows as "176".
                    return height.ToString("f0");
                }
                else if (unit_type == 0)
                {
                    // Feet and inches joined by "/". For 175 cm: 5.741 ft gives 5 ft and 8.898 in.
                    // The fraction is at least 0.05, so one decimal is shown: "5/8.9". Otherwise
                    // the result is whole inches.
                    double ol = height / 2.54 / 12.0;
                    int foot = (int)ol;
                    double inch = (ol - foot) * 12;
                    if ((inch * 100) % 100 >= 5)
                    {
                        return foot + "/" + inch.ToString("F1");
                    }
                    else
                    {
                        return foot + "/" + inch.ToString("F0");
                    }
                }
                else
                    return _heightString;
            }
            set
            {
                _heightString = value;
                OnPropertyChanged("heightString");
            }
        }

        public string heightUnitString
        {
            get
            {

                if (unit_type == 0)
                {
                    return LocalizeHelper.GetLocalizedString("ft_inch", "Strings", false);
                }
                else if (unit_type == 1)
                {
                    return LocalizeHelper.GetLocalizedString("cm", "Strings", false);
                }
                else
                    return _heightUnitString;
            }
            set
            {
                _heightUnitString = value;
                OnPropertyChanged("heightUnitString");
            }
        }

        double _weight;
        string _weightString;
        string _weightUnitString;
        public double weight
        {
            get
            {
                return _weight;
            }
            set
            {
                _weight = value;
                OnPropertyChanged("weightString");
                OnPropertyChanged("weight");
            }
        }

        public string weightString
        {
            get
            {
                if (unit_type == 1)
                {
                    // One decimal place in kilograms.
                    return weight.ToString("f1");
                }
                else if (unit_type == 0)
                {
                    // The pound is 0.45359237 kg, so 70 kg shows as "154.32".
                    return ((double)(weight / 0.45359237)).ToString("F2");
                }
                else
                    return _weightString;
            }
            set
            {
                _weightString = value;
                OnPropertyChanged("weightString");
            }
        }

        public string weightUnitString
        {
            get
            {

                if (unit_type == 0)
                {
                    return LocalizeHelper.GetLocalizedString("lb", "Strings", false);
                }
                else if (unit_type == 1)
                {
                    return LocalizeHelper.GetLocalizedString("kg", "Strings", false);
                }
                else
                    return _weightUnitString;
            }
            set
            {
                _weightUnitString = value;
                OnPropertyChanged("weightUnitString");
            }
        }

        int _unit_type;
        public int unit_type
        {
            get
            {
                return _unit_type;
            }
            set
            {
                // All four unit-dependent strings change with the unit type, so each one is
                // re-notified.
                _unit_type = value;
                OnPropertyChanged("unit_type");
                OnPropertyChanged("heightString");
                OnPropertyChanged("heightUnitString");
                OnPropertyChanged("weightString");
                OnPropertyChanged("weightUnitString");
            }
        }

        int _sys_threshold;
        int _sys_threshold_index;
        public int sys_threshold
        {
            get
            {
                return _sys_threshold;
            }
            set
            {
                _sys_threshold = value;
                // The index counts 5 mmHg steps from 115, so 135 gives 4. Integer division
                // truncates: 137 gives 4, which maps back to 135. 112 gives 0, which maps back to
                // 115.
                _sys_threshold_index = (value - 115) / 5;
                OnPropertyChanged("sys_threshold");
                OnPropertyChanged("sys_threshold_index");
            }
        }

        public int sys_threshold_index
        {
            get
            {
                return _sys_threshold_index;
            }
            set
            {
                // Goes through sys_threshold so the index is recomputed and both notifications
                // fire.
                sys_threshold = value * 5 + 115;
            }
        }

        int _dia_threshold;
        int _dia_threshold_index;
        public int dia_threshold
        {
            get
            {
                return _dia_threshold;
            }
            set
            {
                _dia_threshold = value;
                // The index counts 5 mmHg steps from 65, so 85 gives 4. Truncation behaves as for
                // the systolic threshold.
                _dia_threshold_index = (value - 65) / 5;
                OnPropertyChanged("dia_threshold");
                OnPropertyChanged("dia_threshold_index");
            }
        }

        public int dia_threshold_index
        {
            get
            {
                return _dia_threshold_index;
            }
            set
            {
                dia_threshold = value * 5 + 65;
            }
        }

        int _date_format;
        public int date_format
        {
            get
            {
                return _date_format;
            }
            set
            {
                _date_format = value;
                OnPropertyChanged("date_format");
            }
        }

        int _time_format;
        public int time_format
        {
            get
            {
                return _time_format;
            }
            set
            {
                _time_format = value;
                OnPropertyChanged("time_format");
            }
        }

        string _morning_range;
        int _morning_range_index;
        public string morning_range
        {
            get
            {
                return _morning_range;
            }
            set
            {
                _morning_range = value;
                // Only these two texts set an index. Any other text keeps the previous index.
                if (value == "05:00 - 10:59")
                {
                    _morning_range_index = 0;
                }
                if (value == "00:00 - 11:59")
                {
                    _morning_range_index = 1;
                }
                OnPropertyChanged("morning_range");
                OnPropertyChanged("morning_range_index");
            }
        }

        string _evening_range;
        int _evening_range_index;
        public string evening_range
        {
            get
            {
                return _evening_range;
            }
            set
            {
                _evening_range = value;
                if (value == "17:00 - 22:59")
                {
                    _evening_range_index = 0;
                }
                if (value == "12:00 - 23:59")
                {
                    _evening_range_index = 1;
                }
                OnPropertyChanged("evening_range");
                OnPropertyChanged("evening_range_index");
            }
        }

        public int morning_range_index
        {
            get
            {
                return _morning_range_index;
            }
            set
            {
                // Only 0 and 1 update the range text, and with it both notifications. Other values
                // are stored silently and no longer match the text.
                _morning_range_index = value;
                if (value == 0)
                {
                    morning_range = "05:00 - 10:59";
                }
                if (value == 1)
                {
                    morning_range = "00:00 - 11:59";
                }
            }
        }
        public int evening_range_index
        {
            get
            {
                return _evening_range_index;
            }
            set
            {
                // Only 0 and 1 update the range text, and with it both notifications. Other values
                // are stored silently.
                _evening_range_index = value;
                if (value == 0)
                {
                    evening_range = "17:00 - 22:59";
                }
                if (value == 1)
                {
                    evening_range = "12:00 - 23:59";
                }
            }
        }

        int _region;
        public int region
        {
            get
            {
                return _region;
            }
            set
            {
                _region = value;
                OnPropertyChanged("region");
            }
        }

        string _device_id;
        public string device_id
        {
            get
            {
                return _device_id;
            }
            set
            {
                _device_id = value;
                OnPropertyChanged("device_id");
            }
        }
        int _auto_clear;
        public int auto_clear
        {
            get
            {
                return _auto_clear;
            }
            set
            {
                _auto_clear = value;
                OnPropertyChanged("auto_clear");
            }
        }

        string _reserve1;
        public string reserve1
        {
            get
            {
                return _reserve1;
            }
            set
            {
                _reserve1 = value;
                OnPropertyChanged("reserve1");
            }
        }

        string _reserve2;
        public string reserve2
        {
            get
            {
                return _reserve2;
            }
            set
            {
                _reserve2 = value;
                OnPropertyChanged("reserve2");
            }
        }

        string _reserve3;
        public string reserve3
        {
            get
            {
                return _reserve3;
            }
            set
            {
                _reserve3 = value;
                OnPropertyChanged("reserve3");
            }
        }

        string _reserve4;
        public string reserve4
        {
            get
            {
                return _reserve4;
            }
            set
            {
                _reserve4 = value;
                OnPropertyChanged("reserve4");
            }
        }

        string _reserve5;
        public string reserve5
        {
            get
            {
                return _reserve5;
            }
            set
            {
                _reserve5 = value;
                OnPropertyChanged("reserve5");
            }
        }

        string _reserve6;
        public string reserve6
        {
            get
            {
                return _reserve6;
            }
            set
            {
                _reserve6 = value;
                OnPropertyChanged("reserve6");
            }
        }

        public string genderString
        {
            get
            {
                return _genderString;
            }
            // Raises no change notification. Bound views refresh only through the gender setter.
            set
            {
                _genderString = value;
            }
        }

        public string genderImageSource
        {
            get
            {
                return _genderImageSource;
            }
            set
            {
                _genderImageSource = value;
            }
        }

        bool _isSaved;
        public bool IsSaved
        {
            get
            {
                return _isSaved;
            }
            set
            {
                _isSaved = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Two profiles are equal when their e-mail strings match, whatever their IDs. other must
        /// not be null.
        /// </summary>
        public bool Equals(Profile other)
        {
            return this.email == other.email;
        }
    }
}
