/*
 * Adapts a FluentValidation result to IValidationResult, exposing overall validity, all messages
 * joined, and a per-property message lookup for data binding.
 */
using System;
using System.Linq;
using System.Text;
using FluentValidation.Results;

namespace TimeKeeper.Validators
{
	public class ValidationResult : IValidationResult
	{
		private readonly FluentValidation.Results.ValidationResult _result;

		public ValidationResult(FluentValidation.Results.ValidationResult result)
		{
			_result = result;
		}

		public bool IsValid
		{
			get { return _result.IsValid; }
		}

		public string Error
		{
			get
			{
				var text = new StringBuilder();

				// Each message is followed by a newline, so two failures give two lines and no
				// failures give an empty string.
				foreach (var failure in _result.Errors)
				{
					text.Append(failure.ErrorMessage);
					text.Append(Environment.NewLine);
				}
				return text.ToString();
			}
		}

		public string this[string columnName]
		{
			get
			{
				// Property names match case-insensitively, and only the first failure for a
				// property is returned.
				var failure = _result.Errors.FirstOrDefault(x => String.Compare(x.PropertyName, columnName, true) == 0);
				if (failure == null)
					return string.Empty;

				return failure.ErrorMessage;
			}
		}
	}
}
