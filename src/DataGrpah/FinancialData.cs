using System;

namespace BPA.DataGrpah
{
    /// <summary>
    /// One dated reading as the chart draws it. Window1 (LoadBPDataToList and RefreshAverage)
    /// fills one per dated reading of the filtered view: DateString is the formatted date and
    /// time, Date the reading's time (the X position), and Sys, Dia and Pulse the three values
    /// plotted against it.
    /// </summary>
    public class FinancialData
    {
        public string DateString { get; set; }
        public DateTime Date { get; set; }
        public int Sys { get; set; }
        public int Dia { get; set; }
        public int Pulse { get; set; }
    }
}
