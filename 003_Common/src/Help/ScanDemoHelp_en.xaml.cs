/*
 * Code-behind for a WPF user control whose whole content comes from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace ScanDemoControl.Help
{
    public partial class SCANdemoHelp_en : System.Windows.Controls.UserControl
    {
               public SCANdemoHelp_en()
        {
            InitializeComponent();
        }
    }
}
