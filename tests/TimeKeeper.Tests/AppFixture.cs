/*
 * Builds the application's object graph for tests on a throwaway SQLite file: a session factory
 * whose schema is written when it is built, an event aggregator whose every message is recorded in
 * Published, and factories for the shell, the times tab and the edit dialogs. It also registers
 * itself as the IWindowManager through IoC, so a dialog shown by an action runs the scripted User
 * callback instead of opening a window. Tests script the user with Dialog, then pass an action's
 * IResult to Run and read its completion. Parallel runs are turned off because each fixture
 * overwrites the one static IoC.GetInstance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Caliburn.Micro;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using NHibernate;
using NHibernate.Tool.hbm2ddl;
using TimeKeeper.Data;
using TimeKeeper.Entities;
using TimeKeeper.Infrastructure;
using TimeKeeper.Validators;
using TimeKeeper.Validators.Concrete;
using TimeKeeper.ViewModels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TimeKeeper.Tests
{
    /// <summary>
    /// What Bootstrapper.Configure builds, on a temporary database file: Configure itself names
    /// WPF types and cannot run under Mono. As the window manager it plays the user in dialogs.
    /// </summary>
    public class AppFixture : IDisposable, IWindowManager
    {
        /// <summary>
        /// GetTempFileName creates an empty file; SQLite opens it and the schema update fills it,
        /// and Dispose deletes it.
        /// </summary>
        private readonly string _file = Path.GetTempFileName();

        public ISessionFactory SessionFactory { get; private set; }
        public EventAggregator Events { get; private set; }
        public List<object> Published { get; private set; }

        /// <summary>What the user does in the next dialog; returns its dialog result.</summary>
        public Func<object, bool?> User { get; set; }

        public AppFixture()
        {
            // SchemaUpdate.Execute(false, true) prints no script but runs the DDL, creating the
            // missing tables before any session opens.
            SessionFactory = Fluently.Configure()
                .ExposeConfiguration(x => new SchemaUpdate(x).Execute(false, true))
                .Database(SQLiteConfiguration.Standard.UsingFile(_file))
                // Configure adds every map of the assembly; Mono cannot list the assembly's types
                // (its views are WPF types), so the maps are named here.
                .Mappings(m => m.FluentMappings.Add<ProjectMap>().Add<ProjectTimeMap>())
                .BuildSessionFactory();
            Events = new EventAggregator();
            Published = new List<object>();
            // Recorder handles IHandle<object>, so every published message matches its type and
            // lands in Published in order.
            Events.Subscribe(new Recorder(Published));
            // Only IWindowManager resolves, to this fixture, so
            // IoC.Get<IWindowManager>().ShowDialog reaches User; any other type gives null.
            IoC.GetInstance = (service, key) => service == typeof(IWindowManager) ? this : null;
        }

        public ISession OpenSession()
        {
            // Each call opens a new session with its own CustomInterceptor, so tests read back
            // through a session other than the one that wrote.
            return SessionFactory.WithOptions().Interceptor(new CustomInterceptor()).OpenSession();
        }

        public ShellViewModel Shell()
        {
            // The shell gets one times tab, a stateless session and a factory that builds a fresh
            // edit dialog each time one is needed.
            return Created(new ShellViewModel(Events, new ITab[] { Times() }, SessionFactory.OpenStatelessSession(),
                                              new Factory<ProjectEditViewModel>(ProjectEdit)));
        }

        public ProjectTimesViewModel Times()
        {
            return Created(new ProjectTimesViewModel(new Factory<ProjectEditViewModel>(ProjectEdit),
                                                     new Factory<TimeEditViewModel>(TimeEdit), OpenSession(), Events));
        }

        public ProjectEditViewModel ProjectEdit()
        {
            // The validator reads through its own stateless session, so it sees only projects
            // already committed.
            var validator = new DataValidator<Project>(new ProjectValidator(SessionFactory.OpenStatelessSession()));
            return new ProjectEditViewModel(validator, Events, OpenSession());
        }

        public TimeEditViewModel TimeEdit()
        {
            return new TimeEditViewModel(OpenSession(), new DataValidator<ProjectTime>(new ProjectTimeValidator()), Events);
        }

        /// <summary>As Configure's OnCreate: a view model that handles messages is subscribed.</summary>
        private T Created<T>(T viewModel)
        {
            // Only a view model that implements IHandle is subscribed; Events then calls its
            // Handle for each matching message.
            if (viewModel is IHandle)
                Events.Subscribe(viewModel);
            return viewModel;
        }

        /// <summary>The user fills the dialog's fields, then presses Ok or Cancel.</summary>
        public void Dialog<T>(Action<T> fill, bool ok)
        {
            // User stays set for every later dialog until Dialog is called again; casting to T
            // throws if another kind of model is shown.
            User = model =>
            {
                fill((T)model);
                model.GetType().GetMethod(ok ? "Ok" : "Cancel").Invoke(model, null);
                return ok;
            };
        }

        /// <summary>Runs an action's result as Caliburn does.</summary>
        public ResultCompletionEventArgs Run(IResult result)
        {
            ResultCompletionEventArgs completion = null;
            IoC.BuildUp(result);
            // The handler is attached before Execute, so a result that completes synchronously is
            // caught; one that never raises Completed leaves the return value null.
            result.Completed += (sender, e) => completion = e;
            result.Execute(new ActionExecutionContext());
            return completion;
        }

        public int AddProject(string name)
        {
            var project = new Project { Name = name, Description = name + " description" };
            OpenSession().DoInTransaction(s => s.Save(project));
            // Save assigns the generated Id, so it is readable once the transaction has run.
            return project.Id;
        }

        public void AddTime(int projectId, float time)
        {
            // The project is loaded in the same session, so the new entry references a persistent
            // instance.
            OpenSession().DoInTransaction(s => s.Save(new ProjectTime { Time = time, Date = DateTime.Today, Project = s.Get<Project>(projectId) }));
        }

        public bool? ShowDialog(object rootModel)
        {
            return User(rootModel);
        }

        public void ShowWindow(object rootModel)
        {
            // Only dialogs are scripted; a plain window cannot be played.
            throw new NotSupportedException();
        }

        public void Dispose()
        {
            // The factory is disposed before the database file is deleted.
            SessionFactory.Dispose();
            File.Delete(_file);
        }

        /// <summary>
        /// Wraps a creation delegate as IFactory; Destroy does nothing.
        /// </summary>
        private class Factory<T> : IFactory<T>
        {
            private readonly Func<T> _create;

            public Factory(Func<T> create)
            {
                _create = create;
            }

            public T Create()
            {
                return _create();
            }

            public void Destroy(T instance)
            {
            }
        }

        private class Recorder : IHandle<object>
        {
            private readonly List<object> _messages;

            public Recorder(List<object> messages)
            {
                _messages = messages;
            }

            public void Handle(object message)
            {
                _messages.Add(message);
            }
        }
    }
}
