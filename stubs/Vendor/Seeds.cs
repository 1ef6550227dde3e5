// Stand-in for the vendor's device seeds (Saitek.DeviceSeeds) and their node tree (SaiNode.Schema.SD):
// a seed is read from a seed data file, each element a node whose tag is the element's name.
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

using SaiNode.Schema.SD;

namespace Saitek.DeviceSeeds
{
    public class Seed
    {
        public Seed(string fileName)
        {
            Controller = NodeControl.Load(XElement.Load(fileName));
        }

        public NodeControl Controller { get; private set; }
    }

    /// <summary>
    /// CurSeed is the seed of the device that the host selected.
    /// </summary>
    public class Seeds
    {
        public static readonly Seeds Instance = new Seeds();

        public Seed CurSeed { get; set; }
    }
}

namespace SaiNode.Schema.SD
{
    public class NodeControl
    {
        protected readonly List<NodeControl> m_children = new List<NodeControl>();

        public NodeControl(string tag)
        {
            Tag = tag;
        }

        public string Tag { get; private set; }

        /// <summary>
        /// The first descendant with the tag, depth first, or null.
        /// </summary>
        public NodeControl FindChildRecursive(string tag)
        {
            foreach (NodeControl child in m_children)
            {
                NodeControl found = child.Tag == tag ? child : child.FindChildRecursive(tag);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        internal static NodeControl Load(XElement element)
        {
            NodeControl node;
            switch (element.Name.LocalName)
            {
                case ControlList.StaticTag:
                    node = new ControlList();
                    break;
                case ControlButton.StaticTag:
                    node = new ControlButton((int)element.Attribute("Hid"), (string)element.Attribute("Name"));
                    break;
                default:
                    node = new NodeControl(element.Name.LocalName);
                    break;
            }

            foreach (XElement child in element.Elements())
            {
                node.m_children.Add(Load(child));
            }
            return node;
        }
    }

    public class ControlList : NodeControl, IEnumerable<NodeControl>
    {
        public const string StaticTag = "ControlList";

        public ControlList() : base(StaticTag) { }

        public IEnumerator<NodeControl> GetEnumerator()
        {
            return m_children.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ControlButton : NodeControl
    {
        internal const string StaticTag = "ControlButton";

        public ControlButton(int hid, string name) : base(StaticTag)
        {
            Hid = hid;
            Name = name;
        }

        /// <summary>
        /// The low byte is the button id.
        /// </summary>
        public int Hid { get; private set; }

        public string Name { get; private set; }
    }
}
