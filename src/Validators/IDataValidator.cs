/*
 * Validates one object; contravariant T lets a base-type validator check derived types.
 */
namespace TimeKeeper.Validators
{
    public interface IDataValidator<in T>
    {
        IValidationResult Validate(T obj);
    }
}
