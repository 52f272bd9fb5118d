/*
 * Holds summary figures for a measurement view as bindable properties: the measurement count, the
 * last date and time, average readings, AFib and PAD counts, a date range, range selection
 * indexes, and profile name and age. Most setters raise PropertyChanged under the property's own
 * name. RegionString and GenderString raise it only when the value really changes, and ProfileName
 * and AgeInt raise nothing.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
namespace BPA
{
    public class ViewModelString : INotifyPropertyChanged
    {
        int _totalMeasurements;
        string _lastMeasurementDate;
        string _lastMeasurementTime;
        int _averageSys;
		int _averageDia;
		int _averagePulse;
        int _afibCount;
        int _padCount;
        DateTime _dayRangeFrom;
        DateTime _dayRangeto;
        int _dayRangeIndex;
        int _timeRangeIndex;
        string _profileName;
        int _ageInt;

		public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Builds the event args from the given name, which must match the property name exactly
        /// for bindings to pick up the change.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
		public ViewModelString()
		{
		}
        
        /// <summary>
        /// Stored as given, with no check against the averages or dates.
        /// </summary>
        public int totalMeasurements{ 
			get { return _totalMeasurements; }
			set { _totalMeasurements = value;
                NotifyPropertyChanged("totalMeasurements"); }
		}

        public string lastMeasurementDate
		{
                get { return _lastMeasurementDate; }
                set { _lastMeasurementDate = value;
                    NotifyPropertyChanged("lastMeasurementDate"); }
		}

        public string lastMeasurementTime
		{
                get { return _lastMeasurementTime; }
                set { _lastMeasurementTime = value;
                    NotifyPropertyChanged("lastMeasurementTime"); }
		}

		public int averageSys
		{
			get { return _averageSys; }
			set
			{
				_averageSys = value;
				NotifyPropertyChanged("averageSys");
			}
		}

		public int averagePulse
		{
			get { return _averagePulse; }
			set
			{
				_averagePulse = value;
				NotifyPropertyChanged("averagePulse");
			}
		}
        public int afibCount
        {
            get { return _afibCount; }
            set
            {
                _afibCount = value;
                NotifyPropertyChanged("afibCount");
            }
        }
        public int padCount
        {
            get { return _padCount; }
            set
            {
                _padCount = value;
                NotifyPropertyChanged("padCount");
            }
        }

		public int averageDia
		{
			get { return _averageDia; }
			set
			{
				_averageDia = value;
				NotifyPropertyChanged("averageDia");
			}
		}

        /// <summary>
        /// Starts as "Others" until a caller assigns a region name.
        /// </summary>
        string _regionString = "Others";
        public string RegionString
        {
            get { return _regionString; }
            set 
            {
                // Skips the notice when the same string is assigned again, so repeated assignments
                // do not make bindings refresh.
                if(_regionString != value) 
                {
                    _regionString = value;
                    NotifyPropertyChanged("RegionString");
                }
            }
        }

        /// <summary>
        /// Starts as "Male"; the setter skips the notice for an unchanged value in the same way as
        /// RegionString.
        /// </summary>
        string _genderString = "Male";
        public string GenderString
        {
            get { return _genderString; }
            set 
            {
                if(_genderString != value) 
                {
                    _genderString = value;
                    NotifyPropertyChanged("GenderString");
                }
            }
        }

		/// <summary>
		/// Stays DateTime.MinValue until set. Nothing here checks that it comes before dayRangeto.
		/// </summary>
		public DateTime dayRangeFrom
		{
			get { return _dayRangeFrom; }
			set
            {
				_dayRangeFrom = value;
                NotifyPropertyChanged("dayRangeFrom");
            }
		}

		public DateTime dayRangeto
		{
			get { return _dayRangeto; }
			set
			{
				_dayRangeto = value;
				NotifyPropertyChanged("dayRangeto");
			}
		}

        /// <summary>
        /// Only stored and announced; nothing in this class links it to dayRangeFrom or dayRangeto.
        /// </summary>
        public int dayRangeIndex
		{
            get { return _dayRangeIndex; }
			set
			{
                _dayRangeIndex = value;
                NotifyPropertyChanged("dayRangeIndex");
			}
		}
        public int timeRangeIndex
        {
            get { return _timeRangeIndex; }
            set {
                _timeRangeIndex = value;
                NotifyPropertyChanged("timeRangeIndex");
            }
        }

        /// <summary>
        /// Raises no notice, so a binding reads only the value present when it first binds.
        /// </summary>
        public string ProfileName
        {
            get { return _profileName; }
            set { _profileName = value; }
        }
        /// <summary>
        /// Like ProfileName, changes are not announced to bindings.
        /// </summary>
        public int AgeInt
        {
            get { return _ageInt; }
            set { _ageInt = value; }
        }
    }
}
