/*
 * Validates a project: name and description are required, and the trimmed name must differ from
 * every other stored project's trimmed name.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using FluentValidation;
using TimeKeeper.Entities;
using TimeKeeper.Infrastructure;
using NHibernate.Linq;
namespace TimeKeeper.Validators.Concrete
{
	public class ProjectValidator : AbstractValidator<Project>
	{
		private Dictionary<string, int> _projectNames;
		private readonly IStatelessSession _session;

		public ProjectValidator(IStatelessSession session)
		{
			_session = session;
			// Stored names are loaded once, at construction, so projects saved later are not seen
			// by this instance.
			_session.QueryInTransaction<Project>(q =>
			{
				_projectNames = q.ToDictionary(x => x.Name.Trim(), x => x.Id);
			});
			// Entries with the project's own Id are skipped, so saving an edit without renaming
			// passes.
			RuleFor(x => x.Name).NotEmpty()
				.Must((project, name) => _projectNames.Count(x => project.Name != null && x.Key == project.Name.Trim() && x.Value != project.Id) == 0)
				.WithMessage("'{PropertyName}' is already taken.");
			RuleFor(x => x.Description).NotEmpty();
		}

	}
}
