/*
 * Dialog view model for adding or editing one time entry. A new entry starts with the current date
 * and zero time and is marked Added; WithProject attaches the owning project, while WithTime
 * replaces the entry with a stored one and marks it Modifed. Every edit of Time or Date
 * revalidates the entry, refreshing CanOk and the IDataErrorInfo messages. Ok saves in a
 * transaction, publishes ProjectTimeChanged with the entry's and its project's Ids, and closes
 * with true.
 */
using System;
using System.ComponentModel;
using Caliburn.Micro;
using TimeKeeper.Entities;
using NHibernate;
using NHibernate.Linq;
using System.Linq;
using TimeKeeper.Events;
using TimeKeeper.Infrastructure;
using TimeKeeper.Validators;

namespace TimeKeeper.ViewModels
{
	public class TimeEditViewModel : Screen, IDataErrorInfo
	{
		private ProjectTime _timeOnProject;
		private readonly ISession _session;
		private readonly IDataValidator<ProjectTime> _dataValidator;
		private readonly IEventAggregator _eventAggregator;
		private IValidationResult _validationResult;
		private ChangeType _changeType;

		public override string DisplayName
		{
			get { return "Time Edit"; }
			set { }
		}

		public float Time
		{
			get { return _timeOnProject.Time; }
			set
			{
				// Changes smaller than 0.01 count as no change: going from 1.5 to 1.505 is
				// ignored, while 1.5 to 1.52 is applied.
				if (Math.Abs(_timeOnProject.Time - value) < 0.01f)
					return;

				_timeOnProject.Time = value;
				NotifyOfPropertyChange(() => Time);
				_validationResult = _dataValidator.Validate(_timeOnProject);
				NotifyOfPropertyChange(() => CanOk);
			}
		}

		public DateTime Date
		{
			get { return _timeOnProject.Date; }
			set
			{
				if (_timeOnProject.Date == value) 
					return;

				_timeOnProject.Date = value;
				NotifyOfPropertyChange(() => Date);
				_validationResult = _dataValidator.Validate(_timeOnProject);
				NotifyOfPropertyChange(() => CanOk);
			}
		}

		public TimeEditViewModel(ISession session, IDataValidator<ProjectTime> dataValidator, IEventAggregator eventAggregator)
		{
			_session = session;
			_dataValidator = dataValidator;
			_eventAggregator = eventAggregator;

			_timeOnProject = new ProjectTime { Date = DateTime.Now, Time = 0 };
			_changeType = ChangeType.Added;
			// Validated at once so CanOk and the error lookups have a result before the first
			// edit.
			_validationResult = _dataValidator.Validate(_timeOnProject);
		}

		/// <summary>
		/// A new entry needs this call before Ok, because Ok reads the entry's Project.Id.
		/// </summary>
		public TimeEditViewModel WithProject(int projectId)
		{
			_session.QueryInTransaction<Project>(q =>
			{
				_timeOnProject.Project = q.First(x=>x.Id == projectId);
			});
			
			_validationResult = _dataValidator.Validate(_timeOnProject);
			return this;
		}

		/// <summary>
		/// Replaces the whole entry, so any project set earlier through WithProject is discarded in
		/// favour of the stored entry's own project.
		/// </summary>
		public TimeEditViewModel WithTime(int timeId)
		{
			_session.QueryInTransaction<ProjectTime>(q =>
			{
				// First throws if no entry has this Id.
				_timeOnProject = q.First(x => x.Id == timeId);
			});

			_validationResult = _dataValidator.Validate(_timeOnProject);
			_changeType = ChangeType.Modifed;
			return this;
		}

		public bool CanOk
		{
			get { return _validationResult.IsValid; }
		}

		public void Ok()
		{
			_session.DoInTransaction(session =>
			{
				session.Save(_timeOnProject);
			});
			// Published after the save, so a new entry carries the Id NHibernate assigned it.
			_eventAggregator.Publish(new ProjectTimeChanged(_timeOnProject.Id, _timeOnProject.Project.Id, _changeType));
			TryClose(true);
		}

		public void Cancel()
		{
			TryClose(false);
		}

		public string this[string columnName]
		{
			get { return _validationResult[columnName]; }
		}

		public string Error
		{
			get { return _validationResult.Error; }
		}
	}
}
