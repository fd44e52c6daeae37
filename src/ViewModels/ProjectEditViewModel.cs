/*
 * Dialog view model for adding or editing a project. It starts with a new Project marked Added,
 * and WithProject swaps in a stored one and marks it Modifed. Each property edit revalidates the
 * whole project, which drives CanOk and the IDataErrorInfo messages the view shows. Ok saves in a
 * transaction, publishes ProjectChanged with the change type, and closes the dialog with true,
 * while Cancel closes it with false.
 */
using System.ComponentModel;
using Caliburn.Micro;
using FluentValidation.Results;
using TimeKeeper.Entities;
using TimeKeeper.Events;
using TimeKeeper.Infrastructure;
using TimeKeeper.Results;
using TimeKeeper.Validators;
using System.Linq;
using NHibernate;
using NHibernate.Linq;

namespace TimeKeeper.ViewModels
{
	public class ProjectEditViewModel : Screen, IDataErrorInfo
	{
		private Project _project;
		private readonly IDataValidator<Project> _validator;
		private readonly IEventAggregator _eventAggregator;
		private IValidationResult _validationResult;
		private readonly ISession _session;
		private ChangeType _changeType;

		public override string DisplayName
		{
			get { return "Edit Project Details"; }
			set { }
		}

		public string Name
		{
			get { return _project.Name; }
			set
			{
				// Returning early on an unchanged value avoids needless revalidation and
				// notifications.
				if (_project.Name == value)
					return;

				_project.Name = value;
				NotifyOfPropertyChange(() => Name);
				// Validation runs before CanOk is raised, so the binding reads the fresh result.
				_validationResult = _validator.Validate(_project);
				NotifyOfPropertyChange(() => CanOk);
			}
		}

		public string Description
		{
			get { return _project.Description; }
			set
			{
				if (_project.Description == value)
					return;

				_project.Description = value;
				NotifyOfPropertyChange(() => Description);
				_validationResult = _validator.Validate(_project);
				NotifyOfPropertyChange(() => CanOk);
			}
		}

		public ProjectEditViewModel(IDataValidator<Project> validator, IEventAggregator eventAggregator, ISession session)
		{
			_session = session;
			_eventAggregator = eventAggregator;
			_validator = validator;
			_project = new Project();
			_changeType = ChangeType.Added;
			// Validated at once so CanOk and the error lookups have a result before the first
			// edit.
			_validationResult = _validator.Validate(_project);
		}

		public bool CanOk
		{
			get { return _validationResult.IsValid; }
		}

		public ProjectEditViewModel WithProject(int projectId)
		{
			_session.QueryInTransaction<Project>(projects =>
			{
				// First throws if no project has this Id.
				_project = projects.First(project => project.Id == projectId);
			});

			_validationResult = _validator.Validate(_project);
			_changeType = ChangeType.Modifed;
			return this;
		}

		public void Ok()
		{
			_session.DoInTransaction(session =>
			{
				session.Save(_project);
			});
			// Published after the save, so a newly added project carries the Id NHibernate
			// assigned it.
			_eventAggregator.Publish(new ProjectChanged(_project.Id, _changeType));
			TryClose(true);
		}

		public void Cancel()
		{
			TryClose(false);
		}

		public string Error
		{
			get { return _validationResult.Error; }
		}

		public string this[string columnName]
		{
			get { return _validationResult[columnName]; }
		}
	}
}
