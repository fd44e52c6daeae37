/*
 * Maps ProjectTime's id, time and date, and references its owning Project.
 */
using FluentNHibernate.Mapping;
using TimeKeeper.Entities;

namespace TimeKeeper.Data
{
    public class ProjectTimeMap : ClassMap<ProjectTime>
    {
        public ProjectTimeMap()
        {
            Id(x => x.Id);
            Map(x => x.Time);
            Map(x => x.Date);
            References(x => x.Project);
        }
    }
}
