/*
 * Defines a WPF window whose constructor builds its XAML-declared content.
 */
using System.Windows;

namespace App.Launcher
{
    public sealed partial class ListWindow : Window
    {
        public ListWindow(Window splash)
        {
            InitializeComponent();
        }
    }
}
