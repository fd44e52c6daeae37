/*
 * Runs work on an NHibernate session or stateless session inside its own transaction: the callback
 * gets the session itself or a LINQ query over T, and the transaction commits when the callback
 * returns.
 */
using System;
using System.Linq;
using NHibernate;
using NHibernate.Linq;

namespace TimeKeeper.Infrastructure
{
    public static class SessionExtensions
    {
        public static void QueryInTransaction<T>(this ISession session, Action<IQueryable<T>> action)
        {
            // If the action throws, Commit is skipped, and disposing the transaction at the end of
            // using rolls it back.
            using (ITransaction tx = session.BeginTransaction())
            {
                action(session.Query<T>());
                tx.Commit();
            }
        }

        public static void DoInTransaction(this ISession session, Action<ISession> action)
        {
            using (ITransaction tx = session.BeginTransaction())
            {
                action(session);
                tx.Commit();
            }
        }

        public static void QueryInTransaction<T>(this IStatelessSession session, Action<IQueryable<T>> action)
        {
            using (ITransaction tx = session.BeginTransaction())
            {
                // The query is lazy, so it runs inside this transaction only if the action
                // enumerates it there; ShellViewModel does this with ToDictionary.
                action(session.Query<T>());
                tx.Commit();
            }
        }

        public static void DoInTransaction(this IStatelessSession session, Action<IStatelessSession> action)
        {
            using (ITransaction tx = session.BeginTransaction())
            {
                action(session);
                tx.Commit();
            }
        }
    }
}
