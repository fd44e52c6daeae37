using System.Windows;
using Caliburn.Micro;
using TimeKeeper.Data;
using TimeKeeper.Infrastructure;
using TimeKeeper.ViewModels;

namespace TimeKeeper
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
    }
}
