// Stand-in for the vendor's Saitek.Branding.Mainstream.BatteryWithTime: shows the battery level.
using System.Windows.Controls;

namespace Saitek.Branding.Mainstream
{
    public class BatteryWithTime : Label
    {
        private string m_title;
        private uint m_percentage;
        private uint m_minutesLeft;

        public uint Percentage
        {
            get { return m_percentage; }
            set { m_percentage = value; Show(); }
        }

        public uint MinutesLeft
        {
            get { return m_minutesLeft; }
            set { m_minutesLeft = value; Show(); }
        }

        public void ApplyLocalizationStrings()
        {
            m_title = "Battery";
            Show();
        }

        private void Show()
        {
            Content = string.Format("{0}: {1}% ({2} minutes left)", m_title, m_percentage, m_minutesLeft);
        }
    }
}
