// Stand-in for the vendor's Saitek.Branding.Mainstream.DpiControl: one DPI value per mode, the
// shown mode's X and Y on sliders.
using System;
using System.Windows;
using System.Windows.Controls;

using Saitek.Devices.Sensors;

namespace Saitek.Branding.Mainstream
{
    public class DpiEventArgs : EventArgs { }

    public class DpiControl : StackPanel
    {
        private const uint Modes = 2;
        private const uint Minimum = 100;
        private const uint Step = 100;

        private readonly Label m_title = new Label();
        private readonly ComboBox m_modes = new ComboBox();
        private readonly Slider m_x = NewSlider();
        private readonly Slider m_y = NewSlider();
        private readonly DpiValue[] m_values = new DpiValue[Modes];
        private uint m_mode = 1;
        private bool m_showing = false;

        public DpiControl()
        {
            for (uint mode = 1; mode <= Modes; ++mode)
            {
                m_values[mode - 1] = new DpiValue(Minimum, Minimum, true);
                m_modes.Items.Add(mode);
            }

            m_modes.SelectionChanged += (sender, e) => DpiMode = (uint)m_modes.SelectedIndex + 1;
            m_x.ValueChanged += Event_Slider_ValueChanged;
            m_y.ValueChanged += Event_Slider_ValueChanged;

            Children.Add(m_title);
            Children.Add(m_modes);
            Children.Add(m_x);
            Children.Add(m_y);

            DpiMode = m_mode;
        }

        /// <summary>
        /// Raised when the user changes a value.
        /// </summary>
        public event EventHandler<DpiEventArgs> DpiChanged;

        public uint DpiModes
        {
            get { return Modes; }
        }

        public uint DpiMinimum
        {
            get { return Minimum; }
        }

        public uint DpiStep
        {
            get { return Step; }
        }

        /// <summary>
        /// The mode shown, from 1.
        /// </summary>
        public uint DpiMode
        {
            get
            {
                return m_mode;
            }
            set
            {
                m_mode = value;
                m_modes.SelectedIndex = (int)value - 1;
                Show();
            }
        }

        public void SetDpiValue(DpiValue value, uint mode)
        {
            m_values[mode - 1] = value;
            if (mode == m_mode)
            {
                Show();
            }
        }

        public DpiValue GetDpiValue(uint mode)
        {
            return m_values[mode - 1];
        }

        public void ApplyLocalizationStrings()
        {
            m_title.Content = "DPI";
        }

        /// <summary>
        /// A count of steps above the minimum must fit in a byte.
        /// </summary>
        private static Slider NewSlider()
        {
            return new Slider { Minimum = Minimum, Maximum = Minimum + byte.MaxValue * Step, TickFrequency = Step, IsSnapToTickEnabled = true };
        }

        private void Show()
        {
            m_showing = true;
            m_x.Value = m_values[m_mode - 1].XAxis;
            m_y.Value = m_values[m_mode - 1].YAxis;
            m_showing = false;
        }

        private void Event_Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (m_showing)
            {
                return;
            }

            m_values[m_mode - 1] = new DpiValue((uint)m_x.Value, (uint)m_y.Value, m_x.Value == m_y.Value);
            DpiChanged?.Invoke(this, new DpiEventArgs());
        }
    }
}
