// A stand-in for the monitor's USB HID library: decoders of the replies that the simulated
// monitor sends. They decode exactly the layout written in SimulatedMonitor.cs, and return
// false for a reply too short to hold what they read.

using System.Collections.Generic;
using System.Text;
using MicrolifeHid.Decode;
using MicrolifeHid.Decode.Device4g;

namespace BPAComm.Decode
{
    /// <summary>Decodes a ReadData reply.</summary>
    public abstract class DataParser
    {
        protected const int ReadingSize = 14;

        /// <summary>
        /// The readings of a ReadData reply. arrVer is the monitor's arrhythmia version (3G);
        /// false, with an empty list, when the reply is too short.
        /// </summary>
        public bool ParseData(byte[] data, ArrhythmiaEnum arrVer, out List<BPData> allData)
        {
            allData = new List<BPData>();
            if (data == null || data.Length < 2)
            {
                return false;
            }

            int count = Bytes.UInt16(data, 0);
            if (data.Length < 2 + count * ReadingSize)
            {
                return false;
            }

            for (int i = 0; i < count; i++)
            {
                int at = 2 + i * ReadingSize;
                BPData reading = Decode(data[at + 12], data[at + 13], arrVer, i);
                reading.MeasureDateTime = string.Format("{0:D4}/{1:D2}/{2:D2} {3:D2}:{4:D2}",
                    Bytes.UInt16(data, at), data[at + 2], data[at + 3], data[at + 4], data[at + 5]);
                reading.Systole = Bytes.UInt16(data, at + 6);
                reading.Diastole = Bytes.UInt16(data, at + 8);
                reading.Pulse = Bytes.UInt16(data, at + 10);
                allData.Add(reading);
            }
            return true;
        }

        /// <summary>The generation's reading, from its mode and flags bytes.</summary>
        protected abstract BPData Decode(byte mode, byte flags, ArrhythmiaEnum arrVer, int index);
    }

    public class Data3gParser : DataParser
    {
        protected override BPData Decode(byte mode, byte flags, ArrhythmiaEnum arrVer, int index)
        {
            BPData3g.MeasurementModeEnum m = (BPData3g.MeasurementModeEnum)mode;
            return new BPData3g
            {
                Id = (index + 1).ToString(),
                MeasurementMode = m,
                Mam = m == BPData3g.MeasurementModeEnum.mam || m == BPData3g.MeasurementModeEnum.mamAfib,
                Arr = (flags & 1) != 0 ? arrVer : ArrhythmiaEnum.none,
            };
        }
    }

    public class Data4gParser : DataParser
    {
        protected override BPData Decode(byte mode, byte flags, ArrhythmiaEnum arrVer, int index)
        {
            return new BPData4g
            {
                MeasurementMode = (BPData3g.MeasurementModeEnum)mode,
                Cuffok = (flags & 1) != 0,
                IHB = (flags & 2) != 0,
                Afib = (flags & 4) != 0,
            };
        }
    }

    /// <summary>Base of the decoders of the monitor's id and version replies.</summary>
    public abstract class DeviceInfoParser
    {
    }

    public class DeviceInfo3gParser : DeviceInfoParser
    {
        /// <summary>The ReadArrVer reply. arrVer is none when this returns false.</summary>
        public bool ParseDeviceArrVer(byte[] data, out ArrhythmiaEnum arrVer)
        {
            arrVer = ArrhythmiaEnum.none;
            if (data == null || data.Length < 1 || (data[0] != (byte)ArrhythmiaEnum.AFIB && data[0] != (byte)ArrhythmiaEnum.PAD))
            {
                return false;
            }
            arrVer = (ArrhythmiaEnum)data[0];
            return true;
        }

        /// <summary>The 3G ReadUserIdAndArrVer reply. userId is empty when this returns false.</summary>
        public bool ParseUserID(byte[] data, out string userId)
        {
            int at = 0;
            return Bytes.TryString(data, ref at, out userId);
        }
    }

    public class DeviceInfo4gParser : DeviceInfoParser
    {
        /// <summary>The ReadDeviceIdAndInfo4G reply.</summary>
        public bool ParseDeviceIdAndInfo(byte[] data, out Device4gDeviceIdAndInfoStruct info)
        {
            info = new Device4gDeviceIdAndInfoStruct();
            int at = 0;
            return Bytes.TryString(data, ref at, out info.DeviceId);
        }

        /// <summary>The 4G ReadUserIdAndArrVer reply.</summary>
        public bool ParseUserIdAndVer(byte[] data, out Device4gUserIdAndVerDataStruct info, out ONOFFOption option)
        {
            info = new Device4gUserIdAndVerDataStruct();
            option = new ONOFFOption();
            if (data == null || data.Length < 7)
            {
                return false;
            }

            info.UserNumber = data[0];
            info.TotalUserNumber = data[1];
            info.UserAge = data[2];
            info.Battery = data[3] / 10.0;
            info.ProtocolId = data[4];
            info.CurrentMode = data[5];

            byte bits = data[6];
            option.DeviceID = (bits & 1) != 0;
            option.Tubeless = (bits & 2) != 0;
            option.SingleCycleAfib = (bits & 4) != 0;
            option.Ambient = (bits & 8) != 0;
            option.MAM = (bits & 16) != 0;
            option.NormalAfib = (bits & 32) != 0;
            option.IHB = (bits & 64) != 0;

            int at = 7;
            return Bytes.TryString(data, ref at, out info.ArrName)
                && Bytes.TryString(data, ref at, out info.FirmwareVer)
                && Bytes.TryString(data, ref at, out info.UserId);
        }
    }

    internal static class Bytes
    {
        public static int UInt16(byte[] data, int at)
        {
            return (data[at] << 8) | data[at + 1];
        }

        /// <summary>A length byte and that many UTF-8 bytes at data[at]; moves at past them.</summary>
        public static bool TryString(byte[] data, ref int at, out string value)
        {
            value = string.Empty;
            if (data == null || data.Length < at + 1 || data.Length < at + 1 + data[at])
            {
                return false;
            }
            value = Encoding.UTF8.GetString(data, at + 1, data[at]);
            at += 1 + data[at];
            return true;
        }
    }
}
