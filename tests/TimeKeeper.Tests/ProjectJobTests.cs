/*
 * Drives the shell and its times tab as a user would, with AppFixture playing the dialogs, and
 * checks the stored rows, the messages published on the event aggregator and the view models'
 * state after each step. Stored reads projects back in Id order through a new session, and
 * LastPublished gives the latest message of a type. The tests cover adding, validating, selecting,
 * editing, deleting and cancelling projects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Linq;
using TimeKeeper.Entities;
using TimeKeeper.Events;
using TimeKeeper.Infrastructure;
using TimeKeeper.ViewModels;
using Xunit;

namespace TimeKeeper.Tests
{
    public class ProjectJobTests : IDisposable
    {
        private readonly AppFixture _app = new AppFixture();

        public void Dispose()
        {
            _app.Dispose();
        }

        private List<Project> Stored()
        {
            var projects = new List<Project>();
            // A new session reads committed rows rather than any session's cache.
            _app.OpenSession().QueryInTransaction<Project>(q => projects = q.OrderBy(x => x.Id).ToList());
            return projects;
        }

        private T LastPublished<T>()
        {
            // Last throws if no message of that type was published.
            return _app.Published.OfType<T>().Last();
        }

        [Fact]
        public void NewProjectIsStoredAndListedByName()
        {
            var shell = _app.Shell();

            foreach (var name in new[] { "Beta", "Alpha" })
            {
                // The dialog is scripted before Run, because the result shows it through the
                // fixture's ShowDialog.
                _app.Dialog<ProjectEditViewModel>(x => { x.Name = name; x.Description = "first"; }, true);
                Assert.False(_app.Run(shell.New()).WasCancelled);

                // In Id order the last row is the one just added.
                var stored = Stored().Last();
                Assert.Equal(name, stored.Name);
                Assert.Equal("first", stored.Description);
                Assert.Equal(stored.Id, LastPublished<ProjectChanged>().Id);
                Assert.Equal(ChangeType.Added, LastPublished<ProjectChanged>().Type);
            }
            // Beta was added before Alpha, yet the list comes out Alpha, Beta, which shows it is
            // ordered by name.
            Assert.Equal(new[] { "Alpha", "Beta" }, shell.Projects.Values);
        }

        [Fact]
        public void ProjectRules()
        {
            var project = _app.ProjectEdit();
            // A new dialog starts with both fields failing, so Ok is disabled.
            Assert.False(project.CanOk);
            Assert.NotEmpty(project["Name"]);
            Assert.NotEmpty(project["Description"]);

            project.Name = "Alpha";
            Assert.Empty(project["Name"]);
            // With Name valid, Error still carries the Description message.
            Assert.Contains(project["Description"], project.Error);
            Assert.False(project.CanOk);
            project.Description = "first";
            Assert.True(project.CanOk);

            var id = _app.AddProject("Alpha");
            var duplicate = _app.ProjectEdit();
            // Padded with spaces, the name still counts as the stored "Alpha".
            duplicate.Name = "  Alpha ";
            duplicate.Description = "second";
            Assert.False(duplicate.CanOk);
            Assert.Equal("'Name' is already taken.", duplicate["Name"]);

            // A dialog loaded with the stored Alpha itself does not count its own name as taken.
            Assert.True(_app.ProjectEdit().WithProject(id).CanOk);
        }

        [Fact]
        public void SelectedProjectIsShownInTimesTab()
        {
            _app.AddProject("Alpha");
            var betaId = _app.AddProject("Beta");
            _app.AddTime(betaId, 1);
            var shell = _app.Shell();
            var times = (ProjectTimesViewModel)shell.Items.Single();

            // The list is ordered by name, Alpha then Beta, so Last selects Beta.
            shell.SelectedProject = shell.Projects.Last();

            Assert.Equal(betaId, LastPublished<ActualProjectChanged>().Id);
            Assert.Equal("Beta", times.Project.Name);
            Assert.Equal("Beta description", times.Project.Description);
            // The entries are already fetched, so the tab can read them after loading.
            Assert.True(NHibernateUtil.IsInitialized(times.Project.TimeOnProject));
            Assert.Single(times.Project.TimeOnProject);
            Assert.True(times.CanAddTime && times.CanEditProject && times.CanDeleteProject);

            // The default pair, key 0 and null name, clears the selection.
            shell.SelectedProject = new KeyValuePair<int, string>();

            Assert.Null(LastPublished<ActualProjectChanged>().Id);
            Assert.Equal(0, times.Project.Id);
            Assert.Null(times.Project.Name);
            Assert.False(times.CanAddTime || times.CanEditProject || times.CanDeleteProject);
        }

        [Fact]
        public void EditedProjectIsStoredAndShown()
        {
            var id = _app.AddProject("Alpha");
            var shell = _app.Shell();
            var times = (ProjectTimesViewModel)shell.Items.Single();

            // The edit dialog opens filled with the selected project, Alpha.
            _app.Dialog<ProjectEditViewModel>(x =>
            {
                Assert.Equal("Alpha", x.Name);
                x.Name = "Gamma";
            }, true);
            _app.Run(times.EditProject());

            Assert.Equal("Gamma", Stored().Single().Name);
            Assert.Equal(ChangeType.Modifed, LastPublished<ProjectChanged>().Type);
            // The selection follows the rename, keeping the same key.
            Assert.Equal(new KeyValuePair<int, string>(id, "Gamma"), shell.SelectedProject);
            Assert.Equal(new[] { "Gamma" }, shell.Projects.Values);
            Assert.Equal("Gamma", times.Project.Name);
        }

        [Fact]
        public void DeletedProjectIsGoneWithItsEntries()
        {
            var alphaId = _app.AddProject("Alpha");
            var betaId = _app.AddProject("Beta");
            _app.AddTime(alphaId, 1);
            var shell = _app.Shell();
            var times = (ProjectTimesViewModel)shell.Items.Single();

            // No dialog is scripted and User is null, so deleting shows none; with nothing chosen
            // it removes Alpha, the first by name.
            times.DeleteProject();

            Assert.Equal(betaId, Stored().Single().Id);
            _app.OpenSession().QueryInTransaction<ProjectTime>(q => Assert.Empty(q));
            Assert.Equal(betaId, shell.SelectedProject.Key);
            Assert.Equal("Beta", times.Project.Name);

            // Beta is the last project, so the list empties and the selection falls back to key 0.
            times.DeleteProject();

            Assert.Empty(Stored());
            Assert.Empty(shell.Projects);
            Assert.Equal(0, shell.SelectedProject.Key);
            Assert.Equal(0, times.Project.Id);
            Assert.False(times.CanDeleteProject);
        }

        [Fact]
        public void CancelledDialogStoresNothing()
        {
            var shell = _app.Shell();
            _app.Dialog<ProjectEditViewModel>(x => { x.Name = "Alpha"; x.Description = "first"; }, false);

            // Cancel makes the dialog return false, which the result reports as cancelled.
            Assert.True(_app.Run(shell.New()).WasCancelled);

            Assert.Empty(Stored());
            Assert.Empty(_app.Published.OfType<ProjectChanged>());
        }
    }
}
