using System;
using System.Windows;

namespace RATM_Profiler
{
  /// <summary>
  /// Application that opens the profiler window at startup
  /// </summary>
  public class App : Application
  {
    [System.Diagnostics.DebuggerNonUserCode]
    public void InitializeComponent()
    {
      this.StartupUri = new System.Uri("ProfilerWindow.xaml", System.UriKind.Relative);
    }

    /// <summary>
    /// Application Entry Point.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.STAThreadAttribute()]
    public static void Main()
    {
      App app = new App();
      // InitializeComponent must run before Run so that StartupUri is set and the profiler window
      // opens.
      app.InitializeComponent();
      app.Run();
    }
  }
}
