// Stand-in for the vendor's profiling engine (Saitek.Profiler), which drives its driver: each class
// keeps what it is given, and Start and Close switch the control on and off.
using System;
using System.Collections.Generic;
using System.Drawing;

using Saitek.Profiler.Plugins;

namespace Saitek.Profiler
{
    public class ProfilerControl
    {
        private readonly List<Guid> m_aliases = new List<Guid>();
        private readonly List<IProfilerPlugin> m_plugins = new List<IProfilerPlugin>();

        public bool IsRunning { get; private set; }

        public void AddSupportedAlias(Guid alias)
        {
            m_aliases.Add(alias);
        }

        public void AddPlugin(IProfilerPlugin plugin)
        {
            m_plugins.Add(plugin);
        }

        public void Start()
        {
            IsRunning = true;
        }

        public void Close()
        {
            IsRunning = false;
        }
    }
}

namespace Saitek.Profiler.Plugins
{
    public interface IProfilerPlugin { }

    public class ProfileLinker : IProfilerPlugin
    {
        public ProfileLinker(string linksFilename)
        {
            LinksFilename = linksFilename;
        }

        public string LinksFilename { get; private set; }
    }

    public class DeviceProfiler : IProfilerPlugin
    {
        public DeviceProfiler(string name, Icon unprofiledIcon, Icon profiledIcon, string editorFilename, string profileDirectory)
        {
            Name = name;
            UnprofiledIcon = unprofiledIcon;
            ProfiledIcon = profiledIcon;
            EditorFilename = editorFilename;
            ProfileDirectory = profileDirectory;
        }

        public string Name { get; private set; }

        public Icon UnprofiledIcon { get; private set; }

        public Icon ProfiledIcon { get; private set; }

        public string EditorFilename { get; private set; }

        public string ProfileDirectory { get; private set; }
    }
}
