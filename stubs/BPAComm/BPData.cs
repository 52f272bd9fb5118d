// A stand-in for the monitor's USB HID library: the readings that the parsers decode from the
// (simulated) monitor's ReadData reply.

namespace MicrolifeHid.Decode
{
    /// <summary>Arrhythmia version of a 3G monitor, and the arrhythmia a 3G reading found.</summary>
    public enum ArrhythmiaEnum
    {
        none = 0,
        AFIB = 1,
        PAD = 2,
    }

    /// <summary>One reading.</summary>
    public class BPData
    {
        /// <summary>"yyyy/MM/dd HH:mm"; a reading whose date was never set has "0000/00/00 00:00".</summary>
        public string MeasureDateTime { get; set; }

        public int Systole { get; set; }

        public int Diastole { get; set; }

        public int Pulse { get; set; }
    }

    /// <summary>A reading of a 3G monitor.</summary>
    public class BPData3g : BPData
    {
        public enum MeasurementModeEnum
        {
            single = 0,
            afib = 1,
            mam = 2,
            mamAfib = 3,
        }

        /// <summary>The reading's number in the monitor's memory, from 1.</summary>
        public string Id { get; set; }

        /// <summary>The monitor's arrhythmia version when the reading found an arrhythmia, else none.</summary>
        public ArrhythmiaEnum Arr { get; set; }

        /// <summary>True for the MAM modes (mam, mamAfib).</summary>
        public bool Mam { get; set; }

        public MeasurementModeEnum MeasurementMode { get; set; }
    }

    /// <summary>A reading of a 4G monitor.</summary>
    public class BPData4g : BPData
    {
        /// <summary>The 4G modes have the names and values of the 3G ones.</summary>
        public BPData3g.MeasurementModeEnum MeasurementMode { get; set; }

        public bool Cuffok { get; set; }

        public bool IHB { get; set; }

        public bool Afib { get; set; }
    }
}
