// Stand-in for Caliburn.Micro 1.x's ConventionManager, written from TimeKeeper's Bootstrapper.
using System.Windows;

namespace Caliburn.Micro
{
    public static class ConventionManager
    {
        public static void AddElementConvention<T>(DependencyProperty bindableProperty, string parameterProperty, string eventName)
        {
        }
    }
}
