/*
 * Tab that shows the selected project with its time entries and offers project and time actions.
 * It tracks the selected project's Id from ActualProjectChanged, and reloads or clears Project
 * when a ProjectChanged or ProjectTimeChanged message concerns that Id, ignoring messages for
 * other projects. Edits and additions open dialogs through factories as coroutine results;
 * deletions run here in a transaction and then publish the matching change message. After each
 * reload or clear it raises the Can notifications so the actions' availability follows the
 * project.
 */
using System;
using System.Linq;
using TimeKeeper.Entities;
using NHibernate;
using NHibernate.Linq;
using Caliburn.Micro;
using TimeKeeper.Events;
using TimeKeeper.Infrastructure;

namespace TimeKeeper.ViewModels
{
    public class ProjectTimesViewModel : Screen, ITab, IHandle<ActualProjectChanged>, IHandle<ProjectTimeChanged>, IHandle<ProjectChanged>
	{
		private readonly IFactory<ProjectEditViewModel> _projectEditViewModelFactory;
		private readonly IFactory<TimeEditViewModel> _timeEditViewModelFactory;
		private readonly ISession _session;
		private readonly IEventAggregator _eventAggregator;
		/// <summary>
		/// Id of the selected project, null when none is selected.
		/// </summary>
		private int? _actualProjectId;

		public override string DisplayName
		{
			get { return "Times"; }
			set { }
		}

		public Project Project { get; set; }

		public ProjectTimesViewModel(IFactory<ProjectEditViewModel> projectEditViewModelFactory, IFactory<TimeEditViewModel> timeEditViewModelFactory, ISession session, IEventAggregator eventAggregator)
		{
			_projectEditViewModelFactory = projectEditViewModelFactory;
			_timeEditViewModelFactory = timeEditViewModelFactory;
			_session = session;
			_eventAggregator = eventAggregator;
		}

		
		/// <summary>
		/// A freshly created Project has Id 0, so every project and time action stays disabled
		/// until a stored project is loaded.
		/// </summary>
		public bool CanDeleteProject
		{
			get { return Project != null && Project.Id != 0; }
		}

		public IResult DeleteProject()
		{
			_session.DoInTransaction(s =>
			{
				s.Delete(Project);
			});

			_eventAggregator.Publish(new ProjectChanged(Project.Id, ChangeType.Deleted));

			return null;
		}

		public bool CanEditProject
		{
			get { return CanDeleteProject; }
		}

		public IResult EditProject()
		{
			return _projectEditViewModelFactory.AsDialogResult(x => x.WithProject(Project.Id));
		}

		public bool CanAddTime
		{
			get { return CanDeleteProject; }
		}

		public IResult AddTime()
		{
			return _timeEditViewModelFactory.AsDialogResult(x=>x.WithProject(Project.Id));
		}

		public IResult EditTime(ProjectTime time)
		{
			return _timeEditViewModelFactory.AsDialogResult(x => x.WithTime(time.Id));
		}

		public void DeleteTime(ProjectTime time)
		{
			_session.DoInTransaction(s =>
			{
				s.Delete(time);
			});
			_eventAggregator.Publish(new ProjectTimeChanged(time.Id, time.Project.Id, ChangeType.Deleted));
		}

		public void Handle(ActualProjectChanged message)
		{
			_actualProjectId = message.Id;
			if (message.Id.HasValue)
				RefreshProject();
			else
				EmptyProject();
		}

		public void Handle(ProjectTimeChanged message)
		{
			// Only messages for the selected project matter; with no selection, nothing is
			// reloaded.
			if ((message.ProjectId != _actualProjectId) || !_actualProjectId.HasValue)
				return;
			
			// A modified entry is reread on its own inside the loaded collection, while adds and
			// deletes change the collection itself, so the whole project is reloaded for those.
			if (message.Type == ChangeType.Modifed)
			{
				_session.DoInTransaction(s =>
				{
					// First throws if the entry is not in the loaded collection.
					s.Refresh(Project.TimeOnProject.First(x => x.Id == message.TimeId));
				});

				// Raising Project again makes bindings re-read the refreshed entry's values.
				NotifyOfPropertyChange(() => Project);
				return;
			}

			RefreshProject();
		}

		public void Handle(ProjectChanged message)
		{
			if (message.Id != _actualProjectId || !_actualProjectId.HasValue)
				return;

			// A deleted project cannot be reloaded, so the view falls back to an empty one.
			if (message.Type == ChangeType.Deleted)
			{
				EmptyProject();
				return;
			}

			RefreshProject();
		}

		private void RefreshProject()
		{
			_session.DoInTransaction(s =>
			{
				// Refresh rereads the row even when the session already holds this object, and
				// Initialize loads the lazy time collection inside the transaction so the view can
				// read it afterwards.
				Project = s.Query<Project>().First(x => x.Id == _actualProjectId);
				s.Refresh(Project);
				NHibernateUtil.Initialize(Project.TimeOnProject);
			});
			NotifyOfPropertyChange(() => Project);
			NotifyOfPropertyChange(() => CanAddTime);
			NotifyOfPropertyChange(() => CanDeleteProject);
			NotifyOfPropertyChange(() => CanEditProject);
		}

		private void EmptyProject()
		{
			// An empty Project with Id 0 keeps bindings non-null while disabling the actions.
			Project = new Project();
			NotifyOfPropertyChange(() => Project);
			NotifyOfPropertyChange(() => CanAddTime);
			NotifyOfPropertyChange(() => CanDeleteProject);
			NotifyOfPropertyChange(() => CanEditProject);
		}
	}
}
