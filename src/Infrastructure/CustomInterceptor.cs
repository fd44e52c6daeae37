/*
 * Makes NHibernate build loaded entities as Castle DynamicProxy class proxies that raise
 * PropertyChanged when a setter runs, and maps those proxies back to their entity names.
 * Instantiate uses the session stored by SetSession, so SetSession must be called first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Castle.DynamicProxy;
using NHibernate;
using NHibernate.Type;

namespace TimeKeeper.Infrastructure
{
    public class CustomInterceptor : EmptyInterceptor
    {
        private static readonly ProxyGenerator ProxyGenerator = new ProxyGenerator();
        private ISession _session;


        public static object CreateProxy(Type type)
        {
            // The list always holds INotifyPropertyChanged, so only a sealed type takes the
            // Activator path, which needs a public parameterless constructor.
            var interfaces = new List<Type> { typeof(INotifyPropertyChanged) };

            object result = null;
            // if interfaces are defined, proxy them with the interceptor
            //  otherwise return a new instance
            if (interfaces.Count > 0 && !type.IsSealed)
            {
                // Each proxy gets its own PropertyChangedInterceptor, so one entity's subscribers
                // never see another entity's changes.
                result = ProxyGenerator.CreateClassProxy(
                    type,
                    interfaces.ToArray(),
                    new PropertyChangedInterceptor()
                        );
            }
            else
            {
                result = Activator.CreateInstance(type);
            }

            return result;
        }
        
        public static T CreateProxy<T>()
            where T : class, new()
        {
            return CreateProxy(typeof(T)) as T;
        }

        public override string GetEntityName(object entity)
        {
            // Castle DynamicProxy emits proxies into an assembly with this name, and a proxy's
            // base type is the mapped entity class, so NHibernate finds its mapping.
            if (entity.GetType().Assembly.FullName.StartsWith("DynamicProxyGenAssembly2"))
            {
                return entity.GetType().BaseType.FullName;
            }

            return entity.GetType().FullName;
        }

        public override void SetSession(ISession session)
        {
            _session = session;
            base.SetSession(session);
        }
        public override object Instantiate(string clazz, object id)
        {
            // For a name it cannot find, this returns null instead of throwing, and NHibernate's
            // default instantiation is used.
            Type type = System.Type.GetType(clazz, false);

            if (type != null)
            {
                object result = CreateProxy(type);
                // clazz must name a mapped class, since its metadata assigns the loaded id to the
                // proxy.
                _session.SessionFactory.GetClassMetadata(clazz).SetIdentifier(result, id);
                return result;
            }

            return base.Instantiate(clazz, id);
        }
    }
}
