/*
 * FluentValidation rules for a time entry: Time must not be empty, so a zero time fails.
 */
using FluentValidation;
using TimeKeeper.Entities;

namespace TimeKeeper.Validators.Concrete
{
    public class ProjectTimeValidator : AbstractValidator<ProjectTime>
    {
        public ProjectTimeValidator()
        {
            RuleFor(x => x.Time).NotEmpty();
        }
    }
}
