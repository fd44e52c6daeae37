using System.Windows;
using System.Windows.Controls;
using TimeKeeper.Events;
using TimeKeeper.ViewModels;

namespace TimeKeeper.Views {
  /// <summary>
  ///     Interaction logic for ShellView.xaml
  /// </summary>
  public partial class ShellView : Window {
    /// <summary>
    /// New binds to the New action, Projects to the list with SelectedProject, and Items to the
    /// tabs.
    /// </summary>
    public ShellView() {
      InitializeComponent();
    }
  }
}
