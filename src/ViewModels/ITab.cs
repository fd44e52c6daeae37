using Caliburn.Micro;

namespace TimeKeeper.ViewModels
{
    /// <summary>
    /// A screen the shell shows as one of its tabs.
    /// </summary>
    public interface ITab : IScreen
    {
    }
}
