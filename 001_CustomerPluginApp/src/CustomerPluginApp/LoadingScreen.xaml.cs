using System.Windows;
using System.Windows.Controls;

namespace CustomerPluginApp
{
    /// <summary>
    /// Interaction logic for LoadingScreen.xaml
    /// </summary>
    public partial class LoadingScreen : UserControl
    {
        /// <summary>
        /// All content and behaviour come from the XAML.
        /// </summary>
        public LoadingScreen()
        {
            InitializeComponent();
        }
    }
}
