/*
 * Main window view model: it hosts every ITab with one tab active, lists projects sorted by name,
 * and publishes the selected project to other view models. On a ProjectChanged message it reloads
 * the list and keeps the previous selection if that project still exists.
 */
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using TimeKeeper.Events;
using TimeKeeper.Infrastructure;
using NHibernate;
using NHibernate.Linq;
using TimeKeeper.Entities;


namespace TimeKeeper.ViewModels
{
    public class ShellViewModel : Conductor<IScreen>.Collection.OneActive, IHandle<ProjectChanged>
    {
        public override string DisplayName
        {
            get { return "Time Keeper"; }
            // The setter ignores any value, so the title stays fixed.
            set { }
        }

        /// <summary>
        /// Keyed by project id; LoadProjects replaces it as a whole rather than changing it in
        /// place.
        /// </summary>
        public IDictionary<int, string> Projects { get; private set; }

        private KeyValuePair<int, string> _selectedProject;

        private readonly IEventAggregator _eventAggregator;
        private readonly IStatelessSession _session;
        private readonly IFactory<ProjectEditViewModel> _projectEditViewModelFactory;

        public KeyValuePair<int, string> SelectedProject
        {
            get { return _selectedProject; }
            set
            {
                if (_selectedProject.Equals(value))
                    return;
                _selectedProject = value;
                NotifyOfPropertyChange(() => SelectedProject);
                // A selection with key 0, as when no projects remain, is published as no project.
                _eventAggregator.Publish(value.Key == 0 ? new ActualProjectChanged(null) : new ActualProjectChanged(value.Key));
            }
        }

        public ShellViewModel(IEventAggregator eventAggregator, IEnumerable<ITab> tabs, 
            IStatelessSession session, IFactory<ProjectEditViewModel> projectEditViewModelFactory)
        {
            _session = session;
            _projectEditViewModelFactory = projectEditViewModelFactory;
            _eventAggregator = eventAggregator;
            Items.AddRange(tabs);
            LoadProjects();
            // With no projects, FirstOrDefault gives the default pair with key 0, which equals the
            // field's initial value, so the setter returns early and publishes nothing.
            SelectedProject = Projects.FirstOrDefault();
        }

        private void LoadProjects()
        {
            Projects = new Dictionary<int, string>();
            _session.QueryInTransaction<Entities.Project>(p => Projects =
                                                               p.OrderBy(x => x.Name).ToDictionary(x => x.Id,
                                                                                                   x => x.Name));
            NotifyOfPropertyChange(() => Projects);
        }

        public IResult New()
        {
            return _projectEditViewModelFactory.AsDialogResult();
        }

        public void Handle(ProjectChanged message)
        {
            int selected = SelectedProject.Key;
            LoadProjects();
            try
            {
                // First throws InvalidOperationException when the previously selected id is gone,
                // and the selection then falls back to the first project by name.
                SelectedProject = Projects.First(x => x.Key == selected);
            }
            catch (System.InvalidOperationException)
            {
                SelectedProject = Projects.FirstOrDefault();
            }
        }
    }
}
