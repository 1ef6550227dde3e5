// Stand-in for the vendor's Saitek.Branding.Mainstream controls: the base of AdjustableTimer and
// PrecisionAim, a title over a slider of whole numbers.
using System;
using System.Windows.Controls;

namespace Saitek.Branding.Mainstream
{
    public abstract class ValueSlider : StackPanel
    {
        private readonly Label m_title = new Label();
        private readonly Slider m_slider = new Slider { IsSnapToTickEnabled = true, TickFrequency = 1 };

        protected ValueSlider(uint maximum)
        {
            m_slider.Maximum = maximum;
            m_slider.ValueChanged += (sender, e) => ValueChanged?.Invoke(this, EventArgs.Empty);
            Children.Add(m_title);
            Children.Add(m_slider);
        }

        /// <summary>
        /// Raised whenever Value changes, by the user or from code.
        /// </summary>
        public event EventHandler ValueChanged;

        public uint Value
        {
            get { return (uint)m_slider.Value; }
            set { m_slider.Value = value; }
        }

        protected string Title
        {
            set { m_title.Content = value; }
        }
    }
}
