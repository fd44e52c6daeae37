/*
 * Starts the application for Caliburn.Micro: Configure builds an NHibernate session factory over
 * the SQLite file data.sqlite and fills a Windsor container with framework services, sessions,
 * validators, view models and typed factories. GetInstance and BuildUp then answer the framework's
 * requests from that container, so Configure must run first. OnExit disposes the container after
 * the framework's own exit handling.
 */
using System.Windows;
using Caliburn.Micro;
using Castle.Core;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using FluentValidation;
using Castle.MicroKernel.Registration;
using Castle.Facilities.TypedFactory;
using Castle.Windsor;
using NHibernate;
using System;
using System.Linq;
using System.Reflection;
using Action = System.Action;
using Microsoft.Windows.Controls;
using Microsoft.Windows.Controls.Primitives;
using NHibernate.Cfg;
using NHibernate.Tool.hbm2ddl;
using TimeKeeper.Infrastructure;
using TimeKeeper.ViewModels;
using TimeKeeper.Validators;


namespace TimeKeeper
{
    public class Bootstrapper : Bootstrapper<ShellViewModel>
    {
        /// <summary>
        /// Created in Configure, read by GetInstance and BuildUp, then disposed and cleared in
        /// OnExit.
        /// </summary>
        private WindsorContainer _container;

        protected override void Configure()
        {
            // Lets conventions bind a DoubleUpDown: Value is its bound property, and ValueChanged
            // is the event that triggers actions.
            ConventionManager.AddElementConvention<DoubleUpDown>(
                UpDownBase<double?>.ValueProperty, "Value", "ValueChanged"); 
            
            var nhibernateConfigBuilder = Fluently.Configure()
                // Creates the tables that data.sqlite does not have yet.
                .ExposeConfiguration(x => new SchemaUpdate(x).Execute(false, true))
                .Database(SQLiteConfiguration.Standard.UsingFile("data.sqlite"))
                .Mappings(m => m.FluentMappings.AddFromAssembly(Assembly.GetExecutingAssembly()));

            // Building runs the schema update and loads the fluent mappings from this assembly, so
            // mapping or database errors surface here at startup.
            ISessionFactory sessionFactory = nhibernateConfigBuilder.BuildSessionFactory();

            _container = new WindsorContainer();
            // Because empty collections are allowed, a constructor parameter such as
            // ShellViewModel's IEnumerable<ITab> receives every registered component of that
            // element type, or an empty collection when there is none.
            _container.Kernel.Resolver.AddSubResolver(new Castle.MicroKernel.Resolvers.SpecializedResolvers.CollectionResolver(_container.Kernel, true));
            _container.AddFacility<TypedFactoryFacility>();
            // ISession and IStatelessSession are transient, so each resolve opens a new session
            // from the one factory, and each ISession gets its own CustomInterceptor.
            _container.Register(
              Component.For<IWindsorContainer>().Instance(_container),
              Component.For<IEventAggregator>().ImplementedBy<EventAggregator>().LifeStyle.Singleton,
              Component.For<IWindowManager>().ImplementedBy<WindowManager>().LifeStyle.Singleton,
              Component.For<ISessionFactory>().Instance(sessionFactory).LifeStyle.Singleton,
              Component.For<ISession>().UsingFactoryMethod(() => sessionFactory.WithOptions().Interceptor(new CustomInterceptor()).OpenSession()).LifeStyle.Transient,
              Component.For<IStatelessSession>().UsingFactoryMethod(() => sessionFactory.OpenStatelessSession()).LifeStyle.Transient);


            //Register validators
            foreach (var validator in from type in Assembly.GetExecutingAssembly().GetTypes()
                where type.BaseType != null && type.BaseType.IsGenericType &&
                      type.BaseType.GetGenericTypeDefinition() == typeof (AbstractValidator<>)
                let baseType = type.BaseType.GetGenericArguments().First()
                select new { ValidatorType = type, EntityType = baseType })
            {
                // For a class V deriving directly from AbstractValidator<E>, IValidator<E>
                // resolves to V and IDataValidator<E> resolves to DataValidator<E>, which receives
                // that V through its constructor.
                _container.Register(Component.For(typeof (IValidator<>).MakeGenericType(validator.EntityType))
                                        .ImplementedBy(validator.ValidatorType)
                                        .LifeStyle.Transient,
                                    Component.For(typeof(IDataValidator<>).MakeGenericType(validator.EntityType))
                                        .ImplementedBy(typeof(DataValidator<>).MakeGenericType(validator.EntityType))
                                        .LifeStyle.Transient);
            }

            // Every type whose name ends in "ViewModel" is transient; any instance implementing
            // IHandle is subscribed to the aggregator as it is created. Each resolves as itself and
            // through the interfaces it has that derive from IScreen, so a tab also as ITab.
            _container.Register(Classes.FromThisAssembly().Where(x => x.FullName!=null && x.FullName.EndsWith("ViewModel"))
                                    .WithServiceSelf().WithServiceFromInterface(typeof(IScreen))
                                    .Configure(f => f.LifeStyle.Transient
                                                        .OnCreate((kernel, instance) =>
                                                                      {
                                                                          // IHandle is the non-generic marker, so a view model
                                                                          // that handles any message type is subscribed.
                                                                          if (instance is IHandle)
                                                                              kernel.Resolve<IEventAggregator>().Subscribe(instance);
                                                                      })));
            //Registre typed factories
            foreach (var type in Assembly.GetExecutingAssembly().GetTypes().Where(x => x.FullName != null && x.FullName.EndsWith("ViewModel")))
            {
                // Windsor supplies the implementation of each IFactory<X>; FactoryDialogResult
                // uses its Create and Destroy to make and release view models.
                _container.Register(Component.For(typeof(IFactory<>).MakeGenericType(type))
                                        .AsFactory());
            }
        }

        protected override object GetInstance(Type service, string key)
        {
            // A null, empty or whitespace key resolves by service type alone; any other key
            // resolves the component registered under that name.
            return string.IsNullOrWhiteSpace(key) ? _container.Resolve(service) : _container.Resolve(key, service);
        }

        protected override void BuildUp(object instance)
        {
            // Each writable property whose type is public and registered is set to a new resolve
            // of that type, overwriting any value it already had.
            instance.GetType()
                .GetProperties()
                .Where(property => property.CanWrite && property.PropertyType.IsPublic)
                .Where(property => _container.Kernel.HasComponent(property.PropertyType))
                .ForEach(property => property.SetValue(instance, _container.Resolve(property.PropertyType), null));
        }

        protected override void OnExit(object sender, EventArgs e)
        {
            base.OnExit(sender, e);
            _container.Dispose();
            _container = null;
        }
    }
}
