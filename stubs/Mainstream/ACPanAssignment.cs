// Stand-in for the vendor's Saitek.Branding.Mainstream.ACPanAssignment: what scrolling left and
// scrolling right do, each a choice among (id, caption) items.
using System;
using System.Windows.Controls;

namespace Saitek.Branding.Mainstream
{
    public class AcPanEventArgs : EventArgs { }

    public class ACPanAssignment : StackPanel
    {
        private readonly Label m_leftTitle = new Label();
        private readonly ComboBox m_left = new ComboBox();
        private readonly Label m_rightTitle = new Label();
        private readonly ComboBox m_right = new ComboBox();

        public ACPanAssignment()
        {
            m_left.SelectionChanged += (sender, e) => ScrollLeftChanged?.Invoke(this, new AcPanEventArgs());
            m_right.SelectionChanged += (sender, e) => ScrollRightChanged?.Invoke(this, new AcPanEventArgs());

            Children.Add(m_leftTitle);
            Children.Add(m_left);
            Children.Add(m_rightTitle);
            Children.Add(m_right);
        }

        public event EventHandler<AcPanEventArgs> ScrollLeftChanged;

        public event EventHandler<AcPanEventArgs> ScrollRightChanged;

        public ushort ScrollLeftId
        {
            get { return SelectedId(m_left); }
            set { m_left.SelectedItem = FindItem(m_left, value); }
        }

        public ushort ScrollRightId
        {
            get { return SelectedId(m_right); }
            set { m_right.SelectedItem = FindItem(m_right, value); }
        }

        public void AddScrollLeftItem(ushort id, string caption)
        {
            m_left.Items.Add(new ComboBoxItem { Tag = id, Content = caption });
        }

        public void AddScrollRightItem(ushort id, string caption)
        {
            m_right.Items.Add(new ComboBoxItem { Tag = id, Content = caption });
        }

        public void UpdateScrollLeftItem(ushort id, string caption)
        {
            UpdateItem(m_left, id, caption);
        }

        public void UpdateScrollRightItem(ushort id, string caption)
        {
            UpdateItem(m_right, id, caption);
        }

        public void ApplyLocalizationStrings()
        {
            m_leftTitle.Content = "Scroll left";
            m_rightTitle.Content = "Scroll right";
        }

        private static ComboBoxItem FindItem(ComboBox list, ushort id)
        {
            foreach (ComboBoxItem item in list.Items)
            {
                if ((ushort)item.Tag == id)
                {
                    return item;
                }
            }
            return null;
        }

        private static void UpdateItem(ComboBox list, ushort id, string caption)
        {
            ComboBoxItem item = FindItem(list, id);
            if (item != null)
            {
                item.Content = caption;
            }
        }

        /// <summary>
        /// 0 when nothing is chosen.
        /// </summary>
        private static ushort SelectedId(ComboBox list)
        {
            ComboBoxItem item = list.SelectedItem as ComboBoxItem;
            return item == null ? (ushort)0 : (ushort)item.Tag;
        }
    }
}
