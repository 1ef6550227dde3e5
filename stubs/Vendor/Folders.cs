// Stand-in for the vendor's Saitek.Folders: the vendor's folders among the machine's special folders.
using System;
using System.IO;

namespace Saitek
{
    public static class Folders
    {
        public static string MadCatzRoot
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "MadCatz"); }
        }

        public static string MadCatzProgramsRoot
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "MadCatz"); }
        }
    }
}
