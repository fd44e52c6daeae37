/*
 * Message saying that the project with the given Id was added, modified or deleted.
 */
namespace TimeKeeper.Events
{
	public class ProjectChanged
	{
		public int Id { get; private set; }
		public ChangeType Type { get; private set; }

		public ProjectChanged(int projectId, ChangeType type)
		{
			Id = projectId;
			Type = type;
		}
	}
}
