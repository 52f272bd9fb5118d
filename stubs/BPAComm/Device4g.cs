// A stand-in for the monitor's USB HID library: what DeviceInfo4gParser decodes from the
// (simulated) 4G monitor's replies.

namespace MicrolifeHid.Decode.Device4g
{
    /// <summary>Decoded ReadDeviceIdAndInfo4G reply.</summary>
    public struct Device4gDeviceIdAndInfoStruct
    {
        public string DeviceId;
    }

    /// <summary>Decoded 4G ReadUserIdAndArrVer reply.</summary>
    public struct Device4gUserIdAndVerDataStruct
    {
        /// <summary>Arrhythmia version name, e.g. "AFIB".</summary>
        public string ArrName;

        /// <summary>The current user.</summary>
        public int UserNumber;

        public string UserId;

        public int UserAge;

        public string FirmwareVer;

        public int TotalUserNumber;

        /// <summary>Battery voltage in volts.</summary>
        public double Battery;

        public int ProtocolId;

        public int CurrentMode;
    }

    /// <summary>Which options of a 4G monitor are switched on.</summary>
    public struct ONOFFOption
    {
        public bool DeviceID;
        public bool Tubeless;
        public bool SingleCycleAfib;
        public bool Ambient;
        public bool MAM;
        public bool NormalAfib;
        public bool IHB;
    }
}
