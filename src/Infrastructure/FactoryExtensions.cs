/*
 * Wraps a typed view-model factory as a Caliburn.Micro IResult that shows a fresh instance as a
 * modal dialog, optionally running an initialization step before it appears.
 */
using System;
using Caliburn.Micro;
using TimeKeeper.Results;

namespace TimeKeeper.Infrastructure
{
  public static class FactoryExtensions
  {
    public static IResult AsDialogResult<T>(this IFactory<T> factory)
        where T : Screen
    {
      return new FactoryDialogResult<T>(factory);
    }

    public static IResult AsDialogResult<T>(this IFactory<T> factory, Action<T> initialization)
        where T : Screen
    {
      return new FactoryDialogResult<T>(factory, initialization);
    }
  }
}
