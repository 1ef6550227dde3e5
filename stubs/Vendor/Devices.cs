// Stand-in for the vendor's HID layer (Saitek.Devices): the device classes read their ids from a
// Windows-style link name, and every report goes to one simulated mouse, not to hardware.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;

namespace Saitek.Devices.Sensors
{
    public class DpiValue
    {
        public DpiValue(uint x, uint y, bool linked)
        {
            XAxis = x;
            YAxis = y;
        }

        public uint XAxis { get; private set; }

        public uint YAxis { get; private set; }
    }
}

namespace Saitek.Devices
{
    /// <summary>
    /// A device interface as a link name names it: vid_XXXX, pid_XXXX, mi_NN and colNN, in hex.
    /// </summary>
    public class DeviceInfo
    {
        public DeviceInfo(string linkName)
        {
            LinkName = linkName;
            Vid = ReadId("vid_");
            Pid = ReadId("pid_");
            Interface = ReadId("mi_");
            InterfaceColumn = ReadId("col");
        }

        public string LinkName { get; private set; }

        public ushort Vid { get; private set; }

        public ushort Pid { get; private set; }

        public ushort Interface { get; private set; }

        public ushort InterfaceColumn { get; private set; }

        private ushort ReadId(string key)
        {
            Match match = Regex.Match(LinkName, key + "([0-9a-f]+)", RegexOptions.IgnoreCase);
            return match.Success ? ushort.Parse(match.Groups[1].Value, NumberStyles.HexNumber) : (ushort)0;
        }
    }

    public class DeviceList
    {
        private readonly Guid m_interfaceGuid;

        public DeviceList(Guid interfaceGuid)
        {
            m_interfaceGuid = interfaceGuid;
            Devices = new List<DeviceInfo>();
        }

        public List<DeviceInfo> Devices { get; private set; }

        /// <summary>
        /// Lists the simulated mouse's interfaces of this list's interface class.
        /// </summary>
        public void EnumerateExistingDevices()
        {
            Devices.Clear();
            foreach (string linkName in SimulatedMouse.LinkNames)
            {
                if (linkName.EndsWith(m_interfaceGuid.ToString("B"), StringComparison.OrdinalIgnoreCase))
                {
                    Devices.Add(new DeviceInfo(linkName));
                }
            }
        }
    }

    public class HidDevice : DeviceInfo, IDisposable
    {
        public static readonly Guid InterfaceGuid = new Guid("4d1e55b2-f16f-11cf-88cb-001111000030");

        public HidDevice(string linkName) : base(linkName) { }

        /// <summary>
        /// Returns the number of bytes sent.
        /// </summary>
        public int SetReport(byte[] data)
        {
            SimulatedMouse.SetReport(LinkName, data);
            return data.Length;
        }

        public void Dispose() { }
    }

    public class DpiDevice : DeviceInfo, IDisposable
    {
        public DpiDevice(string linkName) : base(linkName) { }

        public int PrecisionX { get; set; }

        public int PrecisionY { get; set; }

        public void Dispose() { }
    }

    public class BtleDevice : DeviceInfo
    {
        /// <summary>
        /// The HID over GATT service, in the link name of a Bluetooth LE device.
        /// </summary>
        private const string HidOverGattService = "00001812-0000-1000-8000-00805f9b34fb";

        public BtleDevice(string linkName) : base(linkName) { }

        public static bool IsBtleDevice(string linkName)
        {
            return linkName.IndexOf(HidOverGattService, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }

    public class HidDataEventArgs : EventArgs
    {
        public HidDataEventArgs(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }
    }

    /// <summary>
    /// Raises HidDataReceived on its own thread with each report that the device sends on its link.
    /// </summary>
    public class HidDeviceReader
    {
        private readonly BlockingCollection<byte[]> m_reports = new BlockingCollection<byte[]>();
        private readonly CancellationTokenSource m_stop = new CancellationTokenSource();

        public HidDeviceReader(string linkName)
        {
            LinkName = linkName;
        }

        public event EventHandler<HidDataEventArgs> HidDataReceived;

        internal string LinkName { get; private set; }

        public void StartReadThread()
        {
            SimulatedMouse.AddReader(this);
            new Thread(Thread_Read) { IsBackground = true }.Start();
        }

        public void StopReadThread()
        {
            SimulatedMouse.RemoveReader(this);
            m_stop.Cancel();
        }

        internal void Receive(byte[] report)
        {
            m_reports.Add(report);
        }

        private void Thread_Read()
        {
            try
            {
                foreach (byte[] report in m_reports.GetConsumingEnumerable(m_stop.Token))
                {
                    HidDataReceived?.Invoke(this, new HidDataEventArgs(report));
                }
            }
            catch (OperationCanceledException) { }
        }
    }

    /// <summary>
    /// The one mouse that the stand-in simulates: a DPI interface and a data interface (interface
    /// 1, column 2). Byte 1 of a report is its command, byte 2 says write (1) or request (2).
    /// </summary>
    internal static class SimulatedMouse
    {
        public static readonly string[] LinkNames =
        {
            @"\\?\hid#vid_1234&pid_5678&mi_00#7&1a2b3c4d&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}",
            @"\\?\hid#vid_1234&pid_5678&mi_01&col02#7&1a2b3c4d&0&0001#{4d1e55b2-f16f-11cf-88cb-001111000030}",
        };

        private const byte BatteryPercentage = 80;

        private static readonly Dictionary<int, byte[]> s_written = new Dictionary<int, byte[]>();
        private static readonly List<HidDeviceReader> s_readers = new List<HidDeviceReader>();

        public static void AddReader(HidDeviceReader reader)
        {
            lock (s_readers)
            {
                s_readers.Add(reader);
            }
        }

        public static void RemoveReader(HidDeviceReader reader)
        {
            lock (s_readers)
            {
                s_readers.Remove(reader);
            }
        }

        /// <summary>
        /// Keeps each write by command, and by mode (byte 3) for command 2. A request is answered
        /// with the last write of its command, or with zeros before any write; the battery request
        /// (241, 3) with the battery percentage in byte 3.
        /// </summary>
        public static void SetReport(string linkName, byte[] data)
        {
            int key = data[1] << 8 | (data[1] == 2 ? data[3] : 0);
            byte[] reply;

            lock (s_written)
            {
                if (data[1] == 0xF1 && data[2] == 3)
                {
                    reply = new byte[] { 0xFF, 0xF1, 0x03, BatteryPercentage, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
                }
                else if (data[2] == 2)
                {
                    byte[] written;
                    reply = (byte[])(s_written.TryGetValue(key, out written) ? written : data).Clone();
                }
                else
                {
                    if (data[2] == 1)
                    {
                        s_written[key] = (byte[])data.Clone();
                    }
                    return;
                }
            }

            lock (s_readers)
            {
                foreach (HidDeviceReader reader in s_readers)
                {
                    if (reader.LinkName == linkName)
                    {
                        reader.Receive(reply);
                    }
                }
            }
        }
    }
}
