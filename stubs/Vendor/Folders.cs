// Stand-in for the vendor's Saitek.Folders: its root folders, taken from the machine's special folders.
using System;

namespace Saitek
{
    public static class Folders
    {
        public static string MadCatzRoot
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData); }
        }

        public static string MadCatzProgramsRoot
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles); }
        }
    }
}
