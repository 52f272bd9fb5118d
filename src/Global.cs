namespace BPA
{
    /// <summary>
    /// Program-wide display settings of the selected profile. DateFormat 0 is yyyy/MM/dd and 1 is
    /// dd.MM.yyyy; TimeFormat 0 is the 12-hour clock and 1 the 24-hour clock.
    /// </summary>
    public static class Global
    {
        public static int DateFormat = 0;
        public static int TimeFormat = 0;
        public static int sys_Threshold = 135;
        public static int dia_Threshold = 85;
        public static int Count = 0;
    }

    /// <summary>
    /// Values of Profile.date_format, compared with int fields.
    /// </summary>
    public static class SETTING_DATEFORMAT
    {
        public const int YEAR_MONTH_DAY = 0;
        public const int DAY_MONTH_YEAR = 1;
    }

    /// <summary>
    /// Values of Profile.unit_type: 0 is feet and pounds, 1 is centimetres and kilograms.
    /// </summary>
    public static class SETTING_UNIT
    {
        public const int IMPERICAIL = 0;
        public const int METRIC = 1;
    }

    public enum DateFormat
    {
        yyyy_MM_dd = 0,
        dd_MM_yyyy = 1
    }

    public enum Mode_Features
    {
        SinglewithAFIBOFF,
        SinglewithAFIBON,
        MAMwithAFIBOFF,
        MAMwithAFIBON,
        SinglewithAFIBNon,
        MAMWithAFIBNon
    }

    /// <summary>
    /// BPM.cuff_ok 0, 1 and 2.
    /// </summary>
    public enum Mode_CuffOK
    {
        Not_Available = 0,
        Fail = 1,
        OK = 2
    }

    /// <summary>
    /// Stored cuff_ok values: a 4G download stores 1 or 2, a 3G one 0.
    /// </summary>
    public enum Modelcuff
    {
        None_Show = 0,
        Sub_optimal_cuff_fit = 1,
        Optimal_cuff_fit = 2
    }

    /// <summary>
    /// The fonts of the PDF report, as Window1.PDFGetFont chooses them.
    /// </summary>
    public enum CustomFontPDF
    {
        pageEndFont,
        titleFont,
        infoFont,
        unitFont,
        blockTitleFont,
        afibPadFont,
        dateInfoFont,
        measurementLastInfoFont,
        valueOfAfibPadFont,
        measurementTotalInfoFont,
        valueOfSysDiaFont,
        valueOfPulseFont
    }

    public enum MessageBoxType
    {
        ConfirmationWithYesNo,
        ConfirmationWithYesNoCancel,
        Information,
        Error,
        Warning
    }

    /// <summary>
    /// Declared in namespace BPA, so it wins over System.Windows.MessageBoxImage in this program.
    /// </summary>
    public enum MessageBoxImage
    {
        None,
        Error,
        Information,
        Question,
        Warning,
        Delete,
        Save,
        USB,
        Reminder
    }
}
