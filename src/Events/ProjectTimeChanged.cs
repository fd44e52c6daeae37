/*
 * Immutable message that names a time entry, its project and the kind of change; the constructor
 * sets all three, and their setters are private.
 */
namespace TimeKeeper.Events
{
    public class ProjectTimeChanged
    {
        public int TimeId { get; private set; }
        public int ProjectId { get; private set; }
        public ChangeType Type { get; private set; }

        public ProjectTimeChanged(int timeId, int projectId, ChangeType type)
        {
            TimeId = timeId;
            ProjectId = projectId;
            Type = type;
        }
    }
}
