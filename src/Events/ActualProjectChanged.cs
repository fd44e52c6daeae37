/*
 * Message naming the project that is now selected; a null Id means no project is selected.
 */
using FluentNHibernate.Mapping;

namespace TimeKeeper.Events
{
	public class ActualProjectChanged
	{
		public int? Id { get; private set; }

		public ActualProjectChanged(int? projectId)
		{
			Id = projectId;
		}
	}
}
