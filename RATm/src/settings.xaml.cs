/*
 * Runs the mouse settings page over two device handles: a DpiDevice for precision aim and a HID
 * data interface that exchanges fixed ten-byte reports. Setting Device finds the matching data
 * interface, starts a HidDeviceReader on it along with a battery poll, and sends read requests.
 * Their replies come back through Event_HidDataReceived and are handed to the Update* methods
 * through m_threadHelper. Control change handlers only raise dirty flags. Apply then sends just
 * the flagged settings, clears their flags and finishes with a save request.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

using Saitek;
using Saitek.DeviceSeeds;
using Saitek.Helpers;
using Saitek.Devices;
using Saitek.Devices.Sensors;
using Pr0fileEditorForms;

using SaiNode.Schema.SD;

using Saitek.Branding.Mainstream;

namespace RATm
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : UserControl
    {
        #region Member Variables

        /// <summary>
        /// Read requests sent as they are through SendDataToDevice; Event_HidDataReceived
        /// dispatches each reply on its second byte. SaveData is sent at the end of every Apply.
        /// </summary>
        private static readonly byte[] RequestBatteryLevel = new byte[] { 255, 241, 3, 0, 0, 0, 0, 0, 0, 0 };
        private static readonly byte[] RequestAcPanAssignment = new byte[] { 255, 6, 2, 0, 0, 0, 0, 0, 0, 0 };
        private static readonly byte[] SaveData = new byte[] { 255, 241, 1, 0, 0, 0, 0, 0, 0, 0 };
        private static readonly byte[] RequestDpiMode1 = new byte[] { 255, 2, 2, 1, 0, 0, 0, 0, 0, 0 };
        private static readonly byte[] RequestDpiMode2 = new byte[] { 255, 2, 2, 2, 0, 0, 0, 0, 0, 0 };
        private static readonly byte[] RequestDpiMode = new byte[] { 255, 3, 2, 0, 0, 0, 0, 0, 0, 0 };
        private static readonly byte[] RequestDpiLock = new byte[] { 255, 4, 2, 0, 0, 0, 0, 0, 0, 0 };
        private static readonly byte[] RequestLedTimeout = new byte[] { 255, 5, 2, 0, 0, 0, 0, 0, 0, 0 };

        /// <summary>
        /// Interface number and column that pick the data interface among devices with the right
        /// VID and PID. A BTLE device is compared on the column only.
        /// </summary>
        private const ushort DataDeviceInterface = 1;
        private const ushort DataDeviceColumn = 2;

        /// <summary>
        /// UpdateBatteryLife multiplies the reported percentage by this to get MinutesLeft, e.g. 50
        /// gives 50 * 5256 = 262800.
        /// </summary>
        private const uint BatteryMinutesPerPercent = 5256;

        /// <summary>
        /// Event_HidDataReceived passes each Update* method and its reply bytes to this helper.
        /// </summary>
        Threading m_threadHelper = new Threading();

        private Saitek.Devices.DpiDevice m_device;
        private Saitek.Devices.HidDevice m_dataDevice;

        /// <summary>
        /// Dirty flags, set by change handlers (and by ResetToDefaults for DPI and AC pan), then
        /// read and cleared by Apply so that only changed settings are sent.
        /// </summary>
        private bool m_precisionAimUpdated = false;
        private bool m_acPanUpdated = false;
        private bool m_dpiValueUpdated = false;
        /// <summary>
        /// Keeps Thread_BatteryReader looping. SetupDataAcquisition sets it when a data device
        /// exists and clears it otherwise.
        /// </summary>
        private bool m_runBatteryReadThread = false;
        private bool m_dpiLockUpdated = false;
        private bool m_ledTimeoutUpdated = false;

        /// <summary>
        /// The current reader and poll thread; SetupDataAcquisition replaces both whenever the data
        /// device changes.
        /// </summary>
        private Saitek.Devices.HidDeviceReader m_deviceReader = null;
        private System.Threading.Thread m_batteryThread = null;

        #endregion

        #region Public Methods

        public Settings()
        {
            InitializeComponent();

            // Both events share one handler, so any toggle of the DPI cycle box updates its
            // caption and marks the lock state dirty.
            w_dpiCycle.Checked += Event_DpiCycle_CheckedChanged;
            w_dpiCycle.Unchecked += Event_DpiCycle_CheckedChanged;
        }

        /// <summary>
        /// Takes the given handle (the previous one is disposed) and restarts reading and battery
        /// polling on it. Null stops the polling and zeroes the battery display.
        /// </summary>
        public HidDevice DataDevice
        {
            set
            {
                this.RatDataDevice = value;
                SetupDataAcquisition();
            }
        }

        /// <summary>
        /// A null value disposes the current device and only disables Apply; the data device and
        /// its reader are left running. Otherwise the setter searches the present HID interfaces
        /// for the data interface with the same VID and PID.
        /// </summary>
        public DpiDevice Device
        {
            set
            {
                this.RatDevice = value;

                if (this.RatDevice == null)
                {
                    UpdatePageWithDeviceSettings();
                    return;
                }

                // Lists every present HID interface; each entry is opened so its IDs can be read.
                DeviceList devices = new Saitek.Devices.DeviceList(Saitek.Devices.HidDevice.InterfaceGuid);
                Saitek.Devices.HidDevice device = null;
                bool found = false;

                devices.EnumerateExistingDevices();
                foreach (var deviceObject in devices.Devices)
                {
                    try
                    {
                        device = new Saitek.Devices.HidDevice(deviceObject.LinkName);

                        // A plain HID match needs both the interface and the column to agree; only
                        // then does the loop end with the opened device kept.
                        if (device.Vid == value.Vid &&
                            device.Pid == value.Pid &&
                            device.Interface == DataDeviceInterface &&
                            device.InterfaceColumn == DataDeviceColumn)
                        {
                            found = true;
                            break;
                        }
                        else if (BtleDevice.IsBtleDevice(deviceObject.LinkName))
                        {
                            // For a BTLE entry the interface number is not compared. On a match,
                            // the HidDevice opened for this same entry is the one kept.
                            var btleDevice = new BtleDevice(deviceObject.LinkName);

                            if (btleDevice.Vid == value.Vid &&
                                btleDevice.Pid == value.Pid &&
                                btleDevice.InterfaceColumn == DataDeviceColumn)
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                    catch { }

                    // Not the data interface, or probing it failed: release it before the next
                    // entry is opened.
                    if (device != null)
                    {
                        device.Dispose();
                        device = null;
                    }
                }

                // After the loop, device is non-null only when a match broke out early, because
                // every other pass disposes and clears it. SetupDataAcquisition runs before
                // UpdatePageWithDeviceSettings so the reader is already listening when the read
                // requests go out.
                if (found)
                {
                    RatDataDevice = device;
                    SetupDataAcquisition();
                }
                else if (device != null)
                {
                    device.Dispose();
                }

                UpdatePageWithDeviceSettings();

                GC.Collect();
            }
        }

        #endregion

        #region Protected Methods


        /// <summary>
        /// Resets the displayed DPI mode and battery values each time the template is applied,
        /// before localizing.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            w_dpiControl.DpiMode = 1;
            w_batteryLevel.Percentage = 0;
            w_batteryLevel.MinutesLeft = 0;
            w_ledSleepTimer.LocalizeTitle = "LedSleepTimer";

            ApplyLocalizationStrings();

            // Hooked here rather than in the constructor; applying the template again adds a
            // second subscription, which only sets the same flag.
            w_precisionAim.ValueChanged += Event_PrecisionAim_ValueChanged;
        }

        /// <summary>
        /// Rereads every caption from Localize, so calling it again refreshes the On/Off text for
        /// the current check state and the AC pan labels in the current UI culture.
        /// </summary>
        public void ApplyLocalizationStrings()
        {
            w_reset.Content = Localize.Reset.ToUpper();
            w_apply.Content = Localize.Apply.ToUpper();
            w_mouseSettings.Content = Localize.WindowsMouseSettings.ToUpper();
            w_dpiCycleTitle.Content = Localize.DpiCycle;

            w_ledSleepTimer.ApplyLocalizationStrings();
            w_precisionAim.ApplyLocalizationStrings();
            w_batteryLevel.ApplyLocalizationStrings();
            w_dpiControl.ApplyLocalizationStrings();
            
            w_batteryLevel.ApplyLocalizationStrings();
            
            UpdateDpiCycleText(w_dpiCycle);
            
            LocalizeAcPan();
        }

        /// <summary>
        /// Fills the AC pan lists from the current seed and starts tracking DPI edits. Uninitialize
        /// removes only the DPI handler, so a second Initialize adds the list items and scroll
        /// handlers again.
        /// </summary>
        public void Initialize()
        {
            SetupAcPan();

            w_dpiControl.DpiChanged += Event_DpiChanged;
        }

        public void Uninitialize()
        {
            w_dpiControl.DpiChanged -= Event_DpiChanged;
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Owns the DpiDevice: assigning disposes the previous instance. Assigning the current
        /// instance again would therefore store it already disposed.
        /// </summary>
        private DpiDevice RatDevice
        {
            get
            {
                return m_device;
            }
            set
            {
                if (m_device != null)
                {
                    m_device.Dispose();
                }

                m_device = value;
            }
        }

        /// <summary>
        /// Same ownership rule as RatDevice. The reader built in SetupDataAcquisition opens the
        /// interface by this handle's LinkName instead of using the handle itself.
        /// </summary>
        private HidDevice RatDataDevice
        {
            get
            {
                return m_dataDevice;
            }
            set
            {
                if (m_dataDevice != null)
                {
                    m_dataDevice.Dispose();
                }

                m_dataDevice = value;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Puts the controls at their defaults and applies them at once. DPI and AC pan are flagged
        /// here. The other settings are flagged only by their controls' change handlers, so one
        /// already at its default is not resent. Id 0x00 is the unassigned entry added by
        /// SetupAcPan.
        /// </summary>
        private void ResetToDefaults()
        {
            m_dpiValueUpdated = true;

            w_dpiControl.SetDpiValue(new DpiValue(800, 800, true), 1);
            w_dpiControl.SetDpiValue(new Saitek.Devices.Sensors.DpiValue(3200, 3200, true), 2);

            w_ledSleepTimer.Value = 5;

            w_precisionAim.Value = 100;

            w_dpiCycle.IsChecked = true;

            m_acPanUpdated = true;

            w_acPanAssignment.ScrollLeftId = 0x00;
            w_acPanAssignment.ScrollRightId = 0x00;

            Apply();
        }

        /// <summary>
        /// Does nothing without a DpiDevice, even when the data interface is open. Precision aim
        /// goes through DpiDevice properties, with one value for both axes; everything else is a
        /// report write. Flags are cleared whatever SetReport returns, and SaveData is sent even
        /// when nothing was flagged.
        /// </summary>
        private void Apply()
        {
            if (RatDevice == null)
            {
                return;
            }

            if (m_precisionAimUpdated)
            {
                RatDevice.PrecisionX = (int)w_precisionAim.Value;
                RatDevice.PrecisionY = (int)w_precisionAim.Value;
                m_precisionAimUpdated = false;
            }

            if (m_acPanUpdated)
            {
                SendAcPanAssignments(w_acPanAssignment.ScrollLeftId, w_acPanAssignment.ScrollRightId);
                m_acPanUpdated = false;
            }

            if (m_dpiValueUpdated)
            {
                // Modes are numbered from 1, matching the mode byte written by SendDpiToDevice and
                // read back by UpdateDpi.
                for (uint mode = 1; mode <= w_dpiControl.DpiModes; ++mode)
                {
                    SendDpiToDevice(mode, w_dpiControl.GetDpiValue(mode));
                }
                m_dpiValueUpdated = false;
            }

            if (m_ledTimeoutUpdated)
            {
                SendLedTimeoutToDevice(w_ledSleepTimer.Value);
                m_ledTimeoutUpdated = false;
            }

            if (m_dpiLockUpdated)
            {
                // A checked box means cycling is allowed, so checked sends unlocked (0) and
                // unchecked sends locked (1).
                SendDpiLockStateToDevice(!w_dpiCycle.IsChecked.Value);
                m_dpiLockUpdated = false;
            }

            SendDataToDevice(SaveData);
        }

        /// <summary>
        /// Precision aim is read at once. The other settings are only requested here and fill in
        /// later, when their replies reach Event_HidDataReceived; only DPI modes 1 and 2 are
        /// requested. Without a data device the requests return -1 and those controls keep their
        /// current values.
        /// </summary>
        private void UpdatePageWithDeviceSettings()
        {
            if (RatDevice != null)
            {
                w_apply.IsEnabled = true;

                w_precisionAim.Value = (uint)RatDevice.PrecisionX;

                SendDataToDevice(RequestAcPanAssignment);

                SendDataToDevice(RequestDpiMode1);
                SendDataToDevice(RequestDpiMode2);
                SendDataToDevice(RequestDpiLock);
                SendDataToDevice(RequestLedTimeout);
            }
            else
            {
                w_apply.IsEnabled = false;
            }
        }

        /// <summary>
        /// Stops and detaches the old reader first, so reports from the previous interface no
        /// longer reach this page. A new poll thread is started on every call that has a data
        /// device.
        /// </summary>
        private void SetupDataAcquisition()
        {
            if (m_deviceReader != null)
            {
                m_deviceReader.StopReadThread();
                m_deviceReader.HidDataReceived -= Event_HidDataReceived;
            }

            if (RatDataDevice != null)
            {
                m_deviceReader = new HidDeviceReader(RatDataDevice.LinkName);
                m_deviceReader.HidDataReceived += Event_HidDataReceived;
                m_deviceReader.StartReadThread();
                m_runBatteryReadThread = true;
                m_batteryThread = new System.Threading.Thread(Thread_BatteryReader);
                m_batteryThread.Start();
            }
            else
            {
                m_runBatteryReadThread = false;
                w_batteryLevel.Percentage = 0;
                w_batteryLevel.MinutesLeft = 0;
            }
        }

        /// <summary>
        /// Adds every button of the current seed's control tree to both scroll lists, after an id 0
        /// entry whose label LocalizeAcPan fills in. If the seed has no control list it returns
        /// before the scroll handlers are hooked, and AC pan edits are then never flagged.
        /// </summary>
        private void SetupAcPan()
        {
            w_acPanAssignment.AddScrollLeftItem(0x00, string.Empty);
            w_acPanAssignment.AddScrollRightItem(0x00, string.Empty);

            Saitek.DeviceSeeds.Seed seed = Saitek.DeviceSeeds.Seeds.Instance.CurSeed;

            ControlList controlList = seed.Controller.FindChildRecursive(ControlList.StaticTag) as ControlList;

            if (controlList == null)
            {
                return;
            }

            foreach (NodeControl control in controlList)
            {
                if (control is ControlButton)
                {
                    ControlButton button = control as ControlButton;

                    // Keeps only the low byte of the HID value, e.g. 0x1234 becomes 0x34. This is
                    // the id written into the report, and two buttons sharing a low byte get the
                    // same id.
                    ushort buttonId = (ushort)(button.Hid & 0x000000FF);

                    w_acPanAssignment.AddScrollLeftItem(buttonId, button.Name);
                    w_acPanAssignment.AddScrollRightItem(buttonId, button.Name);
                }
            }

            w_acPanAssignment.ScrollLeftChanged += Event_ScrollChanged;
            w_acPanAssignment.ScrollRightChanged += Event_ScrollChanged;
        }

        /// <summary>
        /// Relabels the entries added by SetupAcPan, using each button's Name as a resource key.
        /// ResourceManager.GetString returns null for a name with no resource.
        /// </summary>
        private void LocalizeAcPan()
        {
            w_acPanAssignment.UpdateScrollLeftItem(0x00, Localize.NotAssigned);
            w_acPanAssignment.UpdateScrollRightItem(0x00, Localize.NotAssigned);

            ControlList controlList = Saitek.DeviceSeeds.Seeds.Instance.CurSeed.Controller.FindChildRecursive(ControlList.StaticTag) as ControlList;

            if (controlList == null)
            {
                return;
            }

            foreach (NodeControl controlGeneric in controlList)
            {
                if (controlGeneric is ControlButton)
                {
                    ControlButton button = controlGeneric as ControlButton;
                    ushort buttonId = (ushort)(button.Hid & 0x000000FF);

                    string buttonText = Localize.ResourceManager.GetString(button.Name, System.Globalization.CultureInfo.CurrentUICulture);

                    w_acPanAssignment.UpdateScrollLeftItem(buttonId,  buttonText);
                    w_acPanAssignment.UpdateScrollRightItem(buttonId, buttonText);
                }
            }

            w_acPanAssignment.ApplyLocalizationStrings();
        }

        /// <summary>
        /// Writes the two ids into bytes 3 and 4. The casts keep only the low byte, which loses
        /// nothing for ids built by SetupAcPan.
        /// </summary>
        private void SendAcPanAssignments(ushort left, ushort right)
        {
            byte[] data = new byte[] { 0xFF, 0x06, 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

            data[3] = (byte)left;
            data[4] = (byte)right;

            SendDataToDevice(data);
        }

        /// <summary>
        /// Byte 3 carries the mode number, and bytes 4 and 5 carry the X and Y values as step
        /// counts from ConvertDpiToCount.
        /// </summary>
        private void SendDpiToDevice(uint mode, DpiValue d)
        {
            byte[] data = new byte[] { 0xFF, 0x02, 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

            data[3] = (byte)mode;
            data[4] = ConvertDpiToCount(d.XAxis);
            data[5] = ConvertDpiToCount(d.YAxis);

            SendDataToDevice(data);
        }

        private void SendLedTimeoutToDevice(uint timeout)
        {
            byte[] data = new byte[] { 0xFF, 0x05, 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

            // Only the low byte of the timer value is sent.
            data[3] = (byte)timeout;

            SendDataToDevice(data);
        }

        private void SendDpiLockStateToDevice(bool locked)
        {
            byte[] data = new byte[] { 0xFF, 0x04, 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

            data[3] = (byte)(locked ? 1 : 0);

            SendDataToDevice(data);
        }


        /// <summary>
        /// The single write path for every report. It returns -1 without a data device and
        /// otherwise the SetReport result, which the callers here ignore.
        /// </summary>
        private int SendDataToDevice(byte[] data)
        {
            if (RatDataDevice == null)
            {
                return -1;
            }

            return RatDataDevice.SetReport(data);
        }

        /// <summary>
        /// Turns a DPI value into a step count. For example, with DpiMinimum 100 and DpiStep 50,
        /// 800 gives (800 - 100) / 50 = 14. Division truncates and only the low eight bits are
        /// returned, so dpi must be at least DpiMinimum and the count at most 255.
        /// </summary>
        private byte ConvertDpiToCount(uint dpi)
        {
            dpi -= w_dpiControl.DpiMinimum;

            dpi /= w_dpiControl.DpiStep;

            return (byte)dpi;
        }

        /// <summary>
        /// Inverse of ConvertDpiToCount: with the same settings, 14 gives 100 + 14 * 50 = 800.
        /// </summary>
        private ushort ConvertCountToDpi(byte count)
        {
            return (ushort)(w_dpiControl.DpiMinimum + (count * w_dpiControl.DpiStep));
        }

        private void UpdateBatteryLife(object[] args)
        {
            // args[0] holds the boxed reply byte, so it has to be unboxed as byte.
            byte percentage = (byte)args[0];

            w_batteryLevel.Percentage = percentage;
            w_batteryLevel.MinutesLeft = percentage * BatteryMinutesPerPercent;
        }

        private void UpdateAcPanAssignments(object[] args)
        {
            w_acPanAssignment.ScrollLeftId = (byte)args[0];
            w_acPanAssignment.ScrollRightId = (byte)args[1];
        }

        private void UpdateLedSleepTime(object[] args)
        {
            byte time = (byte)args[0];
            w_ledSleepTimer.Value = time;
        }

        private void UpdateDpiLock(object[] args)
        {
            // A device value of 1 means locked. Changing IsChecked raises Checked or Unchecked,
            // which sets m_dpiLockUpdated, so a read-back that flips the box also makes the next
            // Apply resend the lock.
            bool locked = ((byte)args[0]) == 1;
            w_dpiCycle.IsChecked = !locked;
        }

        private void UpdateDpi(object[] args)
        {
            uint mode = (byte)args[0];

            ushort x = ConvertCountToDpi((byte)args[1]);
            ushort y = ConvertCountToDpi((byte)args[2]);

            // The axes are marked linked when the read-back X and Y are equal.
            w_dpiControl.SetDpiValue(new Saitek.Devices.Sensors.DpiValue(x, y, (x == y)), mode);
        }


        private void UpdateDpiCycleText(CheckBox checkBox)
        {
            // Callers pass sender as CheckBox, which may be null.
            if (checkBox == null)
            {
                return;
            }

            // IsChecked.Value throws if the box is in the indeterminate state.
            if (checkBox.IsChecked.Value)
            {
                checkBox.Content = Localize.On.ToUpper();
            }
            else
            {
                checkBox.Content = Localize.Off.ToUpper();
            }
        }

        /// <summary>
        /// Runs as a background thread so it does not keep the process alive. It polls once per
        /// second, and the reply is handled by the 0xF1 case of Event_HidDataReceived. It ends once
        /// the flag is cleared or SetupDataAcquisition has started another one in its place.
        /// </summary>
        private void Thread_BatteryReader()
        {
            System.Threading.Thread.CurrentThread.IsBackground = true;

            while (m_runBatteryReadThread && m_batteryThread == System.Threading.Thread.CurrentThread)
            {
                SendDataToDevice(RequestBatteryLevel);
                System.Threading.Thread.Sleep(1000);
            }
        }

        #endregion

        #region Event Handlers

        private void Event_ScrollChanged(object sender, AcPanEventArgs e)
        {
            m_acPanUpdated = true;
        }

        /// <summary>
        /// Called by the reader for each incoming report. Byte 1 selects the setting and the
        /// payload starts at byte 3. Only the battery reply also checks a sub-command byte, and
        /// unknown commands are ignored. The bytes reach the Update* methods as an object array.
        /// </summary>
        private void Event_HidDataReceived(object sender, HidDataEventArgs e)
        {
            byte cmd = e.Data[1];

            switch (cmd)
            {
                case 0xF1:
                    byte subCmd = e.Data[2];
                    if (subCmd != 0x03) { return; }

                    m_threadHelper.MakeThreadSafe(UpdateBatteryLife, e.Data[3]);
                    break;

                case 0x02:
                    m_threadHelper.MakeThreadSafe(UpdateDpi, e.Data[3], e.Data[4], e.Data[5]);
                    break;

                case 0x04:
                    m_threadHelper.MakeThreadSafe(UpdateDpiLock, e.Data[3]);
                    break;

                case 0x05:
                    m_threadHelper.MakeThreadSafe(UpdateLedSleepTime, e.Data[3]);
                    break;

                case 0x06:
                    m_threadHelper.MakeThreadSafe(UpdateAcPanAssignments, e.Data[3], e.Data[4]);
                    break;


                default:
                    break;
            }
        }

        private void Event_DpiCycle_CheckedChanged(object sender, RoutedEventArgs e)
        {
            UpdateDpiCycleText(sender as CheckBox);
            m_dpiLockUpdated = true;
        }

        private void Event_MouseSettings_Click(object sender, RoutedEventArgs e)
        {
            // main.cpl opens the Windows mouse control panel.
            System.Diagnostics.Process.Start("main.cpl");
        }

        private void Event_Reset_Click(object sender, RoutedEventArgs e)
        {
            ResetToDefaults();
        }

        private void Event_Apply_Click(object sender, RoutedEventArgs e)
        {
            Apply();
        }

        private void Event_PrecisionAim_ValueChanged(object sender, EventArgs e)
        {
            m_precisionAimUpdated = true;
        }

        private void Event_DpiChanged(object sender, DpiEventArgs e)
        {
            m_dpiValueUpdated = true;
        }

        private void Event_LedSleepTimer_Changed(object sender, EventArgs e)
        {
            m_ledTimeoutUpdated = true;
        }

        #endregion
    }
}
