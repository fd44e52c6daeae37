/*
 * Checks the mappings against a fresh database for each test: a reloaded project reports property
 * changes and brings its entries, deleting a project deletes its entries through the Delete
 * cascade on TimeOnProject, and an exception inside DoInTransaction leaves nothing stored, even
 * after a flush. Each test gets its own AppFixture through the field initializer and Dispose.
 */
using System;
using System.ComponentModel;
using System.Linq;
using NHibernate.Linq;
using TimeKeeper.Entities;
using TimeKeeper.Infrastructure;
using Xunit;

namespace TimeKeeper.Tests
{
    public class PersistenceTests : IDisposable
    {
        private readonly AppFixture _app = new AppFixture();

        public void Dispose()
        {
            _app.Dispose();
        }

        private int SaveProjectWithTwoEntries()
        {
            var id = _app.AddProject("Alpha");
            _app.AddTime(id, 1.5f);
            _app.AddTime(id, 2f);
            return id;
        }

        [Fact]
        public void ProjectReloadsAsNotifyingProxyWithItsEntries()
        {
            var id = SaveProjectWithTwoEntries();

            Project project = null;
            // The project is assigned inside the callback, so it is only read after the query
            // runs.
            _app.OpenSession().QueryInTransaction<Project>(q => project = q.First(x => x.Id == id));

            // Starting empty makes the assert fail if no PropertyChanged event is raised.
            var changed = "";
            ((INotifyPropertyChanged)project).PropertyChanged += (s, e) => changed = e.PropertyName;
            project.Name = "Renamed";
            Assert.Equal("Name", changed);
            // Sorting removes any dependence on the order the collection loads in.
            Assert.Equal(new[] { 1.5f, 2f }, project.TimeOnProject.Select(x => x.Time).OrderBy(x => x));
        }

        [Fact]
        public void DeletingProjectDeletesItsEntries()
        {
            var id = SaveProjectWithTwoEntries();

            var session = _app.OpenSession();
            // Only the project is deleted; its two entries must go through the cascade.
            session.DoInTransaction(s => s.Delete(s.Get<Project>(id)));

            _app.OpenSession().QueryInTransaction<ProjectTime>(q => Assert.Equal(0, q.Count()));
            _app.OpenSession().QueryInTransaction<Project>(q => Assert.Equal(0, q.Count()));
        }

        [Fact]
        public void ThrowingActionCommitsNothing()
        {
            Assert.Throws<InvalidOperationException>(() => _app.OpenSession().DoInTransaction(s =>
            {
                s.Save(new Project { Name = "Alpha", Description = "first" });
                // The flush sends the insert to the database before the throw, so the empty count
                // shows a rollback rather than an insert never sent.
                s.Flush();
                throw new InvalidOperationException();
            }));

            _app.OpenSession().QueryInTransaction<Project>(q => Assert.Equal(0, q.Count()));
        }
    }
}
