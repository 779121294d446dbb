// Stand-in for the WPF Toolkit's charting assembly (System.Windows.Controls.DataVisualization.Toolkit): only Chart, the one type the program's XAML names.
namespace System.Windows.Controls.DataVisualization.Charting
{
    public class Chart : ItemsControl
    {
    }
}
