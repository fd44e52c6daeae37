/*
 * One time entry: an amount of time booked on a date against a project.
 */
using System;
using FluentNHibernate.Mapping;

namespace TimeKeeper.Entities
{
	public class ProjectTime
	{
		public virtual int Id { get; set; }
		public virtual float Time { get; set; }
		public virtual DateTime Date { get; set; }
		public virtual Project Project { get; set; }
	}
}
