/*
 * Code-behind for the project times view; the constructor only loads the XAML-defined layout
 * through InitializeComponent.
 */
using Caliburn.Micro;
using System.Windows.Controls;
using TimeKeeper.Events;
using TimeKeeper.ViewModels;

namespace TimeKeeper.Views
{
    /// <summary>
    /// Interaction logic for ProjectTimesView.xaml
    /// </summary>
    public partial class ProjectTimesView
    {
        public ProjectTimesView()
        {
            InitializeComponent();
        }
    }
}
