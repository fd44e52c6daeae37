/*
 * Adapts a FluentValidation validator for T to IDataValidator<T> by wrapping each FluentValidation
 * result in this code's ValidationResult.
 */
using FluentValidation;

namespace TimeKeeper.Validators
{
    public class DataValidator<T> : IDataValidator<T>
    {
        private readonly IValidator<T> _validator;

        public DataValidator(IValidator<T> validator)
        {
            _validator = validator;
        }

        public IValidationResult Validate(T obj)
        {
            return new ValidationResult(_validator.Validate(obj));
        }
    }
}
