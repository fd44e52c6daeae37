/*
 * Project entity; its members are virtual so NHibernate and the proxies from CustomInterceptor can
 * override them.
 */
using System.Collections.Generic;

namespace TimeKeeper.Entities
{
    public class Project
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string Description { get; set; }
        public virtual ICollection<ProjectTime> TimeOnProject { get; set; }
    }
}
