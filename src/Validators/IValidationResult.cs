/*
 * Validation outcome: an overall IsValid flag plus IDataErrorInfo's error text members.
 */
using System.ComponentModel;

namespace TimeKeeper.Validators
{
    public interface IValidationResult : IDataErrorInfo
    {
        bool IsValid { get;}
    }
}
