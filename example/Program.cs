/*
 * Hosts the RATm Settings and Support pages together in one WPF window. It first loads the seed
 * file next to the executable as the process-wide current seed, then creates and initializes both
 * pages. Once the window has loaded, it gives Settings the mouse's DPI interface, and on close it
 * clears both devices before uninitializing the pages.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using Saitek.DeviceSeeds;
using Saitek.Devices;

using RATm;

namespace RATmExample
{
    /// <summary>
    /// Does the host's part for the Settings and Support pages, and no more.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// WPF windows need a single-threaded apartment thread; without this, creating the Window
        /// fails.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Seeds.Instance.CurSeed = new Seed(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RATm.seed.xml"));

            Settings settings = new Settings();
            Support support = new Support();
            settings.Initialize();
            support.Initialize();

            Window window = new Window { Title = "RATm", SizeToContent = SizeToContent.WidthAndHeight };
            window.Content = new StackPanel { Children = { settings, support } };
            // Waits until the window has loaded; if no HID interface numbered 0 is listed,
            // Settings gets null.
            window.Loaded += delegate { settings.Device = FindDpiDevice(); };
            window.Closed += delegate
            {
                // Both devices are set to null before either page is uninitialized.
                settings.Device = null;
                settings.DataDevice = null;
                settings.Uninitialize();
                support.Uninitialize();
            };

            new Application().Run(window);
        }

        /// <summary>
        /// The mouse's DPI interface is its interface 0.
        /// </summary>
        private static DpiDevice FindDpiDevice()
        {
            // Picks the first HID interface numbered 0 in enumeration order, so with several mice
            // attached the first listed one wins.
            DeviceList devices = new DeviceList(HidDevice.InterfaceGuid);
            devices.EnumerateExistingDevices();
            foreach (DeviceInfo device in devices.Devices)
            {
                if (device.Interface == 0)
                {
                    return new DpiDevice(device.LinkName);
                }
            }
            return null;
        }
    }
}
