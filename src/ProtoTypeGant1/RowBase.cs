using System;

namespace ProtoTypeGant1
{
	public enum TaskKind
	{
		Milestone,
		Summary,
		Task
	}

	/// <summary>
	/// The link codes of project files, as ConstraintRecord.Kind holds them.
	/// </summary>
	public enum LinkType
	{
		FinishToFinish = 0,
		FinishToStart = 1,
		StartToFinish = 2,
		StartToStart = 3
	}

	public enum ViewMode
	{
		Week,
		Day
	}

	/// <summary>
	/// A row that the chart lays out as a bar.
	/// </summary>
	public abstract class RowBase
	{
		public abstract DateTime StartDate { get; }
		public abstract DateTime FinishDate { get; }
		public abstract int TaskId { get; }
		public abstract TaskKind State { get; }
		public abstract int PercentComplete { get; }
		public abstract string TaskName { get; }
		public abstract string ResourceName { get; }
	}

	/// <summary>
	/// A link between two tasks, drawn by the chart as an arrow.
	/// </summary>
	public abstract class AssignmentBase
	{
		public abstract int PredecessorId { get; }
		public abstract int SuccessorId { get; }
		public abstract LinkType LinkType { get; }
	}
}
