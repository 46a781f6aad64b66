/*
 * Loads files built by ProjectFileWriter into a ProjectModel and checks the visible rows, the
 * outline tree, expanding and collapsing, and Reset. Load deletes the temporary file straight
 * after LoadProject, so everything the assertions read must already be held by the model. The
 * assembly attribute below turns off parallel runs for every test class here. That includes the
 * classes that change XDG_CONFIG_HOME, the update folder and the shared splash form.
 */
using System;
using System.Collections;
using System.IO;
using MPPDataLayer;
using ProtoTypeGant1;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evverio.Tests
{
	public class ProjectModelTests
	{
		private static ProjectModel Load(string path)
		{
			ProjectModel model = new ProjectModel();
			model.LoadProject(path);
			// The file is gone from here on, so the model cannot read from it later.
			File.Delete(path);
			return model;
		}

		[Fact]
		public void LoadProjectGivesOneRowPerTaskWithResourcesIconsStatesAndLinks()
		{
			ProjectModel model = Load(ProjectFileWriter.Sample());

			Assert.Equal(4, model.RowCount);
			TaskRow[] rows = (TaskRow[])model.VisibleRows.ToArray(typeof(TaskRow));
			Assert.Equal(new[] { "Build", "Foundations", "Walls up", "Hand over" }, Array.ConvertAll(rows, r => r.TaskName));
			Assert.Equal(new[] { 1, 2, 3, 4 }, Array.ConvertAll(rows, r => r.ID));
			// Build is a summary because the next task is one level deeper. Walls up is a
			// milestone through the 0x20 entry flag.
			Assert.Equal(new[] { TaskKind.Summary, TaskKind.Task, TaskKind.Milestone, TaskKind.Task }, Array.ConvertAll(rows, r => r.State));
			Assert.Equal(new[] { "", "3,1", "2", "" }, Array.ConvertAll(rows, r => r.Icons));
			Assert.Equal("Alice,Bob", rows[1].ResourceName);
			// The second field follows the expanded state, as the collapse test shows with False.
			Assert.Equal("1,True,True,Build", rows[0].Details);
			Assert.Equal(@"{\rtf1\ansi Pour on a dry day.}", rows[1].Task.Notes);
			Assert.Equal(new DateTime(2026, 3, 2, 8, 0, 0), rows[1].StartDate);
			// The notes task runs from Monday 08:00 to 08:00 four days later.
			Assert.Equal(new DateTime(2026, 3, 6, 8, 0, 0), rows[1].FinishDate);
			Assert.Equal(50, rows[1].PercentComplete);

			Assert.Equal(2, model.AssignmentViews.Length);
			// Link views carry task ids (11, 12), not the uids the rows show.
			Assert.Equal(11, model.AssignmentViews[0].PredecessorId);
			Assert.Equal(12, model.AssignmentViews[0].SuccessorId);
			Assert.Equal(LinkType.FinishToStart, model.AssignmentViews[0].LinkType);
			Assert.Equal(LinkType.FinishToFinish, model.AssignmentViews[1].LinkType);
		}

		[Fact]
		public void ACollapsedSummaryHidesItsChildrenAndExpandingShowsThemAgain()
		{
			ProjectModel model = Load(ProjectFileWriter.Sample());
			int changes = 0;
			model.Changed += delegate { changes++; };

			// The argument is the row ID (uid) 1, Build. Collapsing it hides Foundations and Walls
			// up, leaving Build and Hand over.
			model.ToggleExpanded(1);
			Assert.Equal(2, model.RowCount);
			Assert.Equal("1,False,True,Build", ((TaskRow)model.VisibleRows[0]).Details);
			Assert.Equal("Hand over", ((TaskRow)model.VisibleRows[1]).TaskName);

			model.ToggleExpanded(1);
			Assert.Equal(4, model.RowCount);
			// Changed fires once for each toggle.
			Assert.Equal(2, changes);
		}

		[Fact]
		public void TasksNestUnderTheLastTaskOneOutlineLevelUp()
		{
			DateTime day = new DateTime(2026, 3, 2);
			ProjectFileWriter writer = new ProjectFileWriter();
			writer.AddTask(1, 1, 1, day, day, 0, "A", null, false);
			writer.AddTask(2, 2, 2, day, day, 0, "A.1", null, false);
			writer.AddTask(3, 3, 3, day, day, 0, "A.1.1", null, false);
			writer.AddTask(4, 4, 2, day, day, 0, "A.2", null, false);
			writer.AddTask(5, 5, 1, day, day, 0, "B", null, false);
			writer.AddTask(6, 6, 2, day, day, 0, "B.1", null, false);
			ProjectModel model = Load(writer.Save());

			// The placeholder root's children are the level-1 tasks.
			TreeModel.TreeNodeCollection top = model.Tree.PlaceholderRoot.Children;
			Assert.Equal(2, top.Count);
			Assert.Equal("A", ((TaskRecord)top[0].Inner).Name);
			Assert.Equal(new[] { "A.1", "A.2" }, Labels(top[0].Children));
			// A.1.1 at level 3 goes under A.1. A.2 is back at level 2, so it attaches to A, the
			// last task at level 1.
			Assert.Equal(new[] { "A.1.1" }, Labels(top[0].Children[0].Children));
			Assert.Equal(new[] { "B.1" }, Labels(top[1].Children));
			Assert.Same(top[1], top[1].Children[0].Parent);

			// Collapsing A.1 (uid 2) hides only A.1.1, and everything else stays visible.
			model.ToggleExpanded(2);
			Assert.Equal(new[] { "A", "A.1", "A.2", "B", "B.1" }, Array.ConvertAll(model.VisibleRows.ToArray(), r => ((TaskRow)r).TaskName));
		}

		private static string[] Labels(TreeModel.TreeNodeCollection nodes)
		{
			ArrayList labels = new ArrayList();
			foreach (TreeModel.TreeNode node in nodes)
				labels.Add(((TaskRecord)node.Inner).Name);
			return (string[])labels.ToArray(typeof(string));
		}

		[Fact]
		public void ResetEmptiesTheRowsAndTellsTheViews()
		{
			ProjectModel model = Load(ProjectFileWriter.Sample());
			bool changed = false;
			model.Changed += delegate { changed = true; };

			model.Reset();

			Assert.True(changed);
			Assert.Equal(0, model.RowCount);
			Assert.Empty(model.VisibleRows);
			// After Reset the link views are null rather than an empty array.
			Assert.Null(model.AssignmentViews);
		}
	}
}
