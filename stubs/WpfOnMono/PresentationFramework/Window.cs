// Stand-in for WPF's System.Windows.Window (Mono has no WPF). It lets Mono load the PrintBill types
// whose methods name a window in their signature (PSAnalyser.AnalysePS, AnalysePS.AnalysePSFile), so
// the PostScript analysis runs under Mono. It draws nothing: no window is shown with it.
namespace System.Windows
{
    public class Window
    {
    }
}
