/*
 * Code-behind that only builds the window declared in its XAML.
 */
using System.Windows;

namespace LabelsMaker.Views.Windows
{
    public partial class WindowExImOracle : Window
    {
        public WindowExImOracle()
        {
            InitializeComponent();
        }
    }
}
