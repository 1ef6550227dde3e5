// Stand-in for the vendor's Saitek.Helpers.Threading: hands a call to the thread that created it.
using System;
using System.Windows.Threading;

namespace Saitek.Helpers
{
    public class Threading
    {
        private readonly Dispatcher m_dispatcher = Dispatcher.CurrentDispatcher;

        /// <summary>
        /// Runs method with args on the thread that created this helper: at once when called
        /// there, else queued to that thread's dispatcher.
        /// </summary>
        public void MakeThreadSafe(Action<object[]> method, params object[] args)
        {
            if (m_dispatcher.CheckAccess())
            {
                method(args);
            }
            else
            {
                m_dispatcher.BeginInvoke(new Action(() => method(args)));
            }
        }
    }
}
