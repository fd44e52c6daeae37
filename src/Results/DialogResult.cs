/*
 * Coroutine result that shows a screen as a modal dialog on the UI thread, then raises Completed.
 */
using System;
using Caliburn.Micro;

namespace TimeKeeper.Results
{
	public class DialogResult : IResult 
	{
		private readonly Screen _screen;

		public DialogResult(Screen screen)
		{
			_screen = screen;
		}

		public void Execute(ActionExecutionContext context)
		{
			bool? result = null;
			Caliburn.Micro.Execute.OnUIThread(() =>
			{
				result = IoC.Get<IWindowManager>().ShowDialog(_screen);
			});

			// A null result and a false result both count as cancelled, so only an explicit true
			// confirms.
			var args = new ResultCompletionEventArgs
				{
					WasCancelled = result == null || !result.Value
				};
			OnComplete(args);
		}
		public event EventHandler<ResultCompletionEventArgs> Completed;


		protected void OnComplete(ResultCompletionEventArgs args)
		{
			if (Completed != null) 
				Completed(this, args);
		}
	}
}
