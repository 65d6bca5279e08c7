/*
 * Code-behind that only builds the window declared in its XAML.
 */
using System.Windows;

namespace LabelsMaker.Views.Windows
{
    public partial class WindowMain : Window
    {
        public WindowMain()
        {
            InitializeComponent();
        }
    }
}
