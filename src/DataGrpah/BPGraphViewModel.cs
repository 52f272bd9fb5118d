using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace BPA.DataGrpah
{
    /// <summary>
    /// What the chart shows. Window1 sets it as the DataContext of BPGraphControl: Data feeds the
    /// control's ItemsSource through a binding, and the control reads the axis range and the
    /// thresholds from here. Every setter raises PropertyChanged when the value changes, which makes
    /// the control draw again.
    /// </summary>
    public class BPGraphViewModel : INotifyPropertyChanged
    {
        private List<FinancialData> _data;
        private DateTime _horizontalAxis_Origin = DateTime.Now.Date;
        private DateTime _horizontalAxis_End = DateTime.Now.Date;
        private int _sys_Threshold;
        private int _dia_Threshold;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The readings to draw, or null when nothing is in the selected range.
        /// </summary>
        public List<FinancialData> Data
        {
            get { return _data; }
            set
            {
                if (_data != value)
                {
                    _data = value;
                    OnPropertyChanged("Data");
                }
            }
        }

        /// <summary>
        /// The first day of the X axis; the axis starts at the beginning of this day.
        /// </summary>
        public DateTime HorizontalAxis_Origin
        {
            get { return _horizontalAxis_Origin; }
            set
            {
                if (_horizontalAxis_Origin != value)
                {
                    _horizontalAxis_Origin = value;
                    OnPropertyChanged("HorizontalAxis_Origin");
                }
            }
        }

        /// <summary>
        /// The last day of the X axis; the axis runs to the end of this day.
        /// </summary>
        public DateTime HorizontalAxis_End
        {
            get { return _horizontalAxis_End; }
            set
            {
                if (_horizontalAxis_End != value)
                {
                    _horizontalAxis_End = value;
                    OnPropertyChanged("HorizontalAxis_End");
                }
            }
        }

        /// <summary>
        /// SYS threshold in mmHg, drawn as a dashed horizontal line. 0 or less draws no line.
        /// </summary>
        public int Sys_Threshold
        {
            get { return _sys_Threshold; }
            set
            {
                if (_sys_Threshold != value)
                {
                    _sys_Threshold = value;
                    OnPropertyChanged("Sys_Threshold");
                }
            }
        }

        /// <summary>
        /// DIA threshold in mmHg, drawn as a dashed horizontal line. 0 or less draws no line.
        /// </summary>
        public int Dia_Threshold
        {
            get { return _dia_Threshold; }
            set
            {
                if (_dia_Threshold != value)
                {
                    _dia_Threshold = value;
                    OnPropertyChanged("Dia_Threshold");
                }
            }
        }
    }
}
