// Stand-in for the vendor's Saitek.Internet.Url: opens an address with the system's handler.
using System.Diagnostics;

namespace Saitek.Internet
{
    public static class Url
    {
        public static void Launch(string address)
        {
            Process.Start(address);
        }
    }
}
