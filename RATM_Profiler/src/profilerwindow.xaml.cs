using System;
using System.Threading;

using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

using Saitek.Profiler;
using Saitek.Profiler.Plugins;

namespace RATM_Profiler
{
  /// <summary>
  /// Interaction Logic
  /// </summary>
  public partial class Profiler : System.Windows.Window
  {
    private ProfilerControl m_profilerControl;
    private static readonly string ControllerProfileDirectory = Saitek.Folders.MadCatzRoot + @"\R.A.T.M";
    private static readonly string ProfileLinksFilename = ControllerProfileDirectory + @"\ProgramLinks.xml";
    private static readonly string StFilename = Saitek.Folders.MadCatzProgramsRoot + @"\R.A.T.M\A.P.P..exe";

    private Mutex m_singleInstanceMutex = new Mutex(true, "{7ECE4EDB-A291-4ea4-930A-5505FE3950FC}");

    public Profiler()
    {
      InitializeComponent();
      // The window is never shown. It only keeps profiling running until it closes. Its handle is
      // created without showing it, which raises SourceInitialized and so OnSourceInitialized.
      Visibility = Visibility.Hidden;
      new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle();
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
      base.OnSourceInitialized(e);

      // The mutex asks for ownership when it is created. If another copy already holds it, WaitOne
      // with a zero timeout fails at once, and this window closes before any profiling starts.
      if (!m_singleInstanceMutex.WaitOne(TimeSpan.Zero, true))
      {
        // Close the profiler since we don't want two copies that talk to the saitek driver at the same time
        Close();
        return;
      }

      m_profilerControl = new ProfilerControl();
      m_profilerControl.AddSupportedAlias(new Guid("ecb41b6a-b28c-4e82-b10f-8d99a8b85a25"));
      m_profilerControl.AddPlugin(new ProfileLinker(ProfileLinksFilename));
      m_profilerControl.AddPlugin(new DeviceProfiler("R.A.T.M", RATM_Profiler.Properties.Resources.Unprofiled, RATM_Profiler.Properties.Resources.Profiled, StFilename, ControllerProfileDirectory));

      m_profilerControl.Start();
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      base.OnClosing(e);

      // This stays null when the single-instance check closed the window before the control was
      // created.
      if (m_profilerControl != null)
      {
        m_profilerControl.Close();
      }
    }
  }
}
