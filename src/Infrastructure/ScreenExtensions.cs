/*
 * Lets any Caliburn.Micro Screen be returned from an action as an IResult that shows it as a
 * dialog.
 */
using Caliburn.Micro;
using TimeKeeper.Results;

namespace TimeKeeper.Infrastructure
{
    public static class ScreenExtensions
    {
        public static IResult AsDialogResult(this Screen screen)
        {
            return new DialogResult(screen);
        }
    }
}
