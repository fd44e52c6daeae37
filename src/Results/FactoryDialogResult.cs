/*
 * Caliburn.Micro result that creates a view model from a typed factory, optionally initializes it,
 * shows it as a modal dialog, releases it through the factory and then reports completion.
 */
using System;
using Caliburn.Micro;
using TimeKeeper.Infrastructure;

namespace TimeKeeper.Results
{
  public class FactoryDialogResult<T> : IResult
      where T : Screen
  {
    private readonly IFactory<T> _factory;
    private readonly Action<T> _initialization;

    public FactoryDialogResult(IFactory<T> factory, Action<T> initialization)
        : this(factory)
    {
      _initialization = initialization;
    }

    public FactoryDialogResult(IFactory<T> factory)
    {
      _factory = factory;
    }

    public void Execute(ActionExecutionContext context)
    {
      bool? result;
      T vm = _factory.Create();

      if (_initialization != null)
      {
        _initialization(vm);
      }

      result = null;

      // ShowDialog blocks until the window closes, so Destroy below runs only after the dialog is
      // finished.
      Caliburn.Micro.Execute.OnUIThread(() => result = IoC.Get<IWindowManager>().ShowDialog(vm));

      _factory.Destroy(vm);

      // A dialog closed with false or with no result counts as cancelled; only true completes
      // normally.
      var e = new ResultCompletionEventArgs {WasCancelled = !result.HasValue || result == false};
      OnCompleted(e);
    }

    public event EventHandler<ResultCompletionEventArgs> Completed;

    protected void OnCompleted(ResultCompletionEventArgs args)
    {
      var handler = Completed;
      if (handler != null) 
          handler(this, args);
    }
  }
}
