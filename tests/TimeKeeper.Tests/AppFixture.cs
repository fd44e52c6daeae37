using System;
using System.IO;
using Caliburn.Micro;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using NHibernate;
using NHibernate.Tool.hbm2ddl;
using TimeKeeper.Data;
using TimeKeeper.Infrastructure;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TimeKeeper.Tests
{
    /// <summary>
    /// What Bootstrapper.Configure builds, on a temporary database file: Configure itself names
    /// WPF types and cannot run under Mono.
    /// </summary>
    public class AppFixture : IDisposable
    {
        private readonly string _file = Path.GetTempFileName();

        public ISessionFactory SessionFactory { get; private set; }

        public AppFixture()
        {
            SessionFactory = Fluently.Configure()
                .ExposeConfiguration(x => new SchemaUpdate(x).Execute(false, true))
                .Database(SQLiteConfiguration.Standard.UsingFile(_file))
                // Configure adds every map of the assembly; Mono cannot list the assembly's types
                // (its views are WPF types), so the maps are named here.
                .Mappings(m => m.FluentMappings.Add<ProjectMap>().Add<ProjectTimeMap>())
                .BuildSessionFactory();
        }

        public ISession OpenSession()
        {
            return SessionFactory.WithOptions().Interceptor(new CustomInterceptor()).OpenSession();
        }

        public void Dispose()
        {
            SessionFactory.Dispose();
            File.Delete(_file);
        }
    }
}
