using System.Windows.Controls;

namespace TimeKeeper.Views {
  /// <summary>
  /// Interaction logic for ProjectEditView.xaml
  /// </summary>
  public partial class ProjectEditView : UserControl {
    /// <summary>
    /// Caliburn binds by x:Name: Name, Description, Ok and Cancel map to view model members.
    /// </summary>
    public ProjectEditView() {
      InitializeComponent();
    }
  }
}
