using FluentNHibernate.Mapping;
using TimeKeeper.Entities;

namespace TimeKeeper.Data
{
    public class ProjectMap : ClassMap<Project>
    {
        public ProjectMap()
        {
            Id(x => x.Id);
            Map(x => x.Name);
            Map(x => x.Description);
            // Delete only: a save-update cascade would re-save an entry deleted on its own.
            HasMany(x => x.TimeOnProject).Inverse().Cascade.Delete();
        }
    }
}
