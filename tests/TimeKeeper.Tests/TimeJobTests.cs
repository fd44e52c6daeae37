/*
 * Tests adding, editing and deleting project time entries through the project's times view model,
 * checking the stored row, the published ProjectTimeChanged events and the shown list. Each test
 * builds a fresh AppFixture holding one project, "Alpha", whose times tab is the shell's only
 * item, and Dispose releases the fixture afterwards. Edit dialogs are set up with values and a
 * true result before the view model's command is run.
 */
using System;
using System.ComponentModel;
using System.Linq;
using NHibernate.Linq;
using TimeKeeper.Entities;
using TimeKeeper.Events;
using TimeKeeper.Infrastructure;
using TimeKeeper.ViewModels;
using Xunit;

namespace TimeKeeper.Tests
{
    public class TimeJobTests : IDisposable
    {
        private readonly AppFixture _app = new AppFixture();
        private readonly int _projectId;
        private readonly ProjectTimesViewModel _times;

        public TimeJobTests()
        {
            _projectId = _app.AddProject("Alpha");
            // Single() throws if the shell holds anything but exactly one item, and the cast
            // expects that item to be Alpha's times tab.
            _times = (ProjectTimesViewModel)_app.Shell().Items.Single();
        }

        public void Dispose()
        {
            _app.Dispose();
        }

        /// <summary>
        /// Sets up the next TimeEditViewModel dialog with these values and a true result, then runs
        /// AddTime so the dialog is filled in and accepted.
        /// </summary>
        private void AddTime(float time, DateTime date)
        {
            _app.Dialog<TimeEditViewModel>(x => { x.Time = time; x.Date = date; }, true);
            _app.Run(_times.AddTime());
        }

        /// <summary>
        /// Reads the row back through a new session rather than the view model, so asserts see what
        /// was persisted; time stays null when no row has the id.
        /// </summary>
        private ProjectTime Stored(int id)
        {
            ProjectTime time = null;
            _app.OpenSession().QueryInTransaction<ProjectTime>(q => time = q.FirstOrDefault(x => x.Id == id));
            return time;
        }

        [Fact]
        public void AddedTimesAreStoredAndShown()
        {
            AddTime(2.5f, new DateTime(2026, 12, 1));
            AddTime(1f, new DateTime(2026, 12, 2));

            var added = _app.Published.OfType<ProjectTimeChanged>().ToList();
            Assert.All(added, x => Assert.Equal(ChangeType.Added, x.Type));
            Assert.All(added, x => Assert.Equal(_projectId, x.ProjectId));
            // added[0] comes from the first AddTime call, 2.5 hours on 1 December.
            var first = Stored(added[0].TimeId);
            Assert.Equal(2.5f, first.Time);
            Assert.Equal(new DateTime(2026, 12, 1), first.Date);
            Assert.Equal(_projectId, first.Project.Id);
            // Shown ids are sorted, so the list's own order does not matter, while event ids stay
            // in publish order and must therefore come out ascending.
            Assert.Equal(added.Select(x => x.TimeId), _times.Project.TimeOnProject.Select(x => x.Id).OrderBy(x => x));
        }

        [Fact]
        public void TimeRule()
        {
            var time = _app.TimeEdit().WithProject(_projectId);
            Assert.Equal(DateTime.Today, time.Date.Date);
            Assert.Equal(0f, time.Time);
            Assert.False(time.CanOk);
            // The indexer returns the validation message for the named property, so a nonempty
            // text at zero hours matches CanOk being false.
            Assert.NotEmpty(time["Time"]);

            time.Time = 0.5f;
            Assert.True(time.CanOk);
            Assert.Empty(time["Time"]);
        }

        [Fact]
        public void EditedTimeIsStoredAndRefreshedInPlace()
        {
            AddTime(2.5f, DateTime.Today);
            var entry = _times.Project.TimeOnProject.Single();
            // Collects property names raised by the existing entry to show that the edit updates
            // that same object.
            var changed = "";
            ((INotifyPropertyChanged)entry).PropertyChanged += (s, e) => changed += e.PropertyName;

            _app.Dialog<TimeEditViewModel>(x => x.Time = 4f, true);
            _app.Run(_times.EditTime(entry));

            Assert.Equal(4f, Stored(entry.Id).Time);
            Assert.Equal(ChangeType.Modifed, _app.Published.OfType<ProjectTimeChanged>().Last().Type);
            Assert.Same(entry, _times.Project.TimeOnProject.Single());
            Assert.Equal(4f, entry.Time);
            Assert.Contains("Time", changed);
        }

        [Fact]
        public void DeletedTimeIsGone()
        {
            AddTime(2.5f, DateTime.Today);
            AddTime(1f, DateTime.Today);
            // Picked by time, because both entries share today's date.
            var entry = _times.Project.TimeOnProject.First(x => x.Time == 2.5f);

            // Called directly, with no dialog set up and no Run.
            _times.DeleteTime(entry);

            Assert.Null(Stored(entry.Id));
            Assert.Equal(ChangeType.Deleted, _app.Published.OfType<ProjectTimeChanged>().Last().Type);
            Assert.Equal(1f, _times.Project.TimeOnProject.Single().Time);
        }

        [Fact]
        public void TimeChangeElsewhereLeavesTimesTabAlone()
        {
            var otherId = _app.AddProject("Beta");
            var empty = _app.Times();
            var changed = "";
            _times.PropertyChanged += (s, e) => changed += e.PropertyName;
            empty.PropertyChanged += (s, e) => changed += e.PropertyName;

            // The event names the Beta project, so neither Alpha's tab nor the tab without a
            // project may raise PropertyChanged.
            _app.Events.Publish(new ProjectTimeChanged(1, otherId, ChangeType.Added));

            Assert.Empty(changed);
            Assert.Null(empty.Project);
        }
    }
}
