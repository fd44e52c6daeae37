/*
 * Code-behind for the time edit view; construction just calls InitializeComponent, which builds
 * the controls declared in the matching XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using Caliburn.Micro;
using TimeKeeper.Events;
using TimeKeeper.ViewModels;

namespace TimeKeeper.Views
{
    /// <summary>
    /// Interaction logic for TimeEditView.xaml
    /// </summary>
    public partial class TimeEditView
    {
        public TimeEditView()
        {
            InitializeComponent();
        }
    }
}
