using System;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Xml.Serialization;

using TreeModel;

namespace ProtoTypeGant1 
{
	/// <summary>
	/// Wrapper for an ArrayList containing individual RenderItems 
	/// </summary>
	public class RenderItemCollection : System.Collections.IEnumerable
	{
		System.Collections.ArrayList renderItems = new ArrayList();
		public RenderItemCollection()
		{
		}


		public void Add(RenderItem rs)
		{
			renderItems.Add(rs);
		}
		//
		//Count
		//
		public int Count
		{
			get { return renderItems.Count; }
		}

		//
		// IndexerName
		// 
		[System.Runtime.CompilerServices.IndexerName("RenderRows")]
		public RenderItem this[int index]
		{
			get { return ((RenderItem)renderItems[index]); }
			set { renderItems[index] = value; }
		}


		public ArrayList Items 
		{
			get { return (renderItems); }
		}

		/// <summary>
		/// Linear scan; returns the first match or null when no row has that id.
		/// </summary>
		public RenderItem FindByKey(int ID)
		{
			foreach (RenderItem rri in this)
			{
				if(rri.Row.TaskId == ID)
					return rri;
			}
			return null;
		}
			
		/*
		 * GetEnumerator
		 */
		public System.Collections.IEnumerator GetEnumerator()
		{
			return new RenderItemEnumerator(this);
		}

		/* 
		 * nested class, provides an enumerator for RenderItems
		 */

		public class RenderItemEnumerator : System.Collections.IEnumerator
		{
			private RenderItemCollection parent;
			private int position = -1;

			//
			//Constructor
			//
			public RenderItemEnumerator(RenderItemCollection renderitems)
			{
				parent = renderitems;
			}

			//
			// Reset
			//
			public void Reset()
			{
				position = -1;
			}

			public object Current
			{
				get 
				{
					// Before the first MoveNext, Current gives -1 instead of throwing.
					if (position > -1)
						return parent[position];
					else
						return (-1);
				}
			}
			
			public bool MoveNext()
			{
				position++;
				if (position < parent.Count )
					return true;
				else
					return false;
			}

		}



	}


	public class RenderItem
	{
		private RowBase _row;
		private Rectangle _bounds;

		public RenderItem(RowBase row, Rectangle bounds)
		{
			_row = row;
			_bounds = bounds;
		}

		public RowBase Row
		{
			get { return _row; }
		}

		public Rectangle Bounds
		{
			get { return _bounds; }
			set { _bounds = value; }
		}
	}


	public class AssignmentView : AssignmentBase
	{
		private MPPDataLayer.ConstraintRecord _record;

		public AssignmentView(MPPDataLayer.ConstraintRecord record)
		{
			_record = record;
		}

		public override int PredecessorId
		{
			get { return _record.ConstraintId; }
		}

		public override int SuccessorId
		{
			get { return _record.SecondaryId; }
		}

		public override LinkType LinkType
		{
			get { return (LinkType)_record.Kind; }
		}
	}


	/// <summary>
	/// Holds the loaded records, the task tree, and the flattened rows that only expanded branches
	/// contribute to.
	/// </summary>
	public class ProjectModel : ChangeNotifier
	{
		private TreeModel.TreeModelProvider _treeModel;
		private MPPDataLayer.RecordCollection _mppTasks;
		private MPPDataLayer.RecordCollection _mppResources;
		private MPPDataLayer.RecordCollection _mppAssignments;
		private MPPDataLayer.RecordCollection _mppConstraints;

		private RenderItemCollection renderInfo = new RenderItemCollection();
		private ArrayList alTaskModel = new ArrayList();
		private AssignmentBase[] _assignmentViews = null;
		private int _gridlength = 0;

		public ProjectModel()
		{
		}


		public void  LoadProject(string fileName)
		{
			// Clears old state without raising Changed, since the load raises it once at the end.
			this.Reset(false);

			Storage.DataStorage file = new Storage.DataStorage(fileName);
			try
			{
				Storage.DataStorage root = file.GetDataReader("   19"); //get first data reader for the tree structure
				Storage.DataStorage dir = null;

				dir = root.GetDataReader("TBkndTask");
			
				//generate the tasks array first
				_mppTasks = new MPPDataLayer.RecordCollection(dir);
				// Each reader is disposed once its collection is built, the root reader after all
				// four tables, and the file reader then or when a table fails to load.
				dir.Dispose();

				dir = root.GetDataReader("TBkndRsc");
				this._mppResources = new MPPDataLayer.RecordCollection(dir);
				dir.Dispose();

				dir = root.GetDataReader("TBkndAssn");
				this._mppAssignments = new MPPDataLayer.RecordCollection(dir);
				dir.Dispose();

				dir = root.GetDataReader("TBkndCons");
				this._mppConstraints = new MPPDataLayer.RecordCollection(dir);
				dir.Dispose();

				root.Dispose();
			}
			finally
			{
				file.Dispose();
			}

			foreach (MPPDataLayer.TaskRecord t in _mppTasks)//foreach Task 
			{
				this.AddTask(t);
			}

			ArrayList viewList = new ArrayList();
			foreach(MPPDataLayer.ConstraintRecord c in this._mppConstraints)
				viewList.Add(new AssignmentView(c));
			// Every constraint record becomes one assignment view, in file order.
			_assignmentViews = (AssignmentBase[])viewList.ToArray( typeof(AssignmentBase) );
			

			RebuildRows();
			RaiseChanged();
		}

		public void Reset()
		{
			Reset(true);
		}

		private void Reset(bool fireEvent)
		{
			_treeModel = new TreeModelProvider();
			renderInfo.Items.Clear();
			alTaskModel.Clear();
			_assignmentViews = null;
			_gridlength = 0;
			_mppTasks = null;
			_mppResources = null;
			_mppAssignments = null;
			_mppConstraints = null;
			if(fireEvent)
				RaiseChanged();
			
		}

		
		/// <summary>
		/// GetTreeNodeByOutlineLevel
		/// </summary>
		/// <param name="n"></param>
		/// <param name="root"></param>
		/// <param name="level"></param>
		private void GetTreeNodeByOutlineLevel(ref TreeNode n, TreeNode root, int level)
		{
			// Nodes whose Inner is not a task record, such as the placeholder root, throw on the
			// cast; that is swallowed so the walk still reaches their children.
			try
			{
				if (((MPPDataLayer.TaskRecord)root.Inner).OutlineLevel == level)
				{
					n = root;
				}
			}
			catch
			{}

			// The search does not stop at a match, so if several nodes share an outline level the
			// last one visited wins.
			foreach (TreeNode chld in root.Children)
				GetTreeNodeByOutlineLevel(ref n, chld, level);
		}


		/// <summary>
		/// GetTreeNodeByTaskID
		/// </summary>
		/// <param name="root"></param>
		/// <param name="ID"></param>
		/// <returns></returns>
		private TreeNode GetTreeNodeByTaskID(TreeNode root, int ID)
		{
			TreeNode n = null;
			try
			{
				if (((MPPDataLayer.TaskRecord)root.Inner).UniqueID == ID)
				{
					return root;
				}
			}
			catch
			{}

			foreach (TreeNode chld in root.Children)
			{
				n = GetTreeNodeByTaskID(chld, ID);
				if (n != null)
					return n;
			}
			return null;
		}


		/// <summary>
		/// AddTask
		/// </summary>
		/// <param name="task"></param>
		public void AddTask(MPPDataLayer.TaskRecord task)
		{
			TreeNode parentNode = null;
			// A task's parent is looked up as the node whose outline level is one lower, so tasks
			// must arrive in outline order.
			GetTreeNodeByOutlineLevel(ref parentNode, _treeModel.PlaceholderRoot, task.OutlineLevel - 1);

			//In this case we have no parent in the tree, so this node will belong to the 'placeholder' root
			if (parentNode == null)
			{
				TreeNode tn = new TreeNode();
				tn.Inner = task;
				tn.Expanded = true;
				_treeModel.PlaceholderRoot.Children.AppendChild(tn);
				_gridlength ++;
				return;
			}
			// The new node goes under the last child of the found node's parent, not under the
			// found node itself.
			TreeNodeCollection allChildren = parentNode.Parent.Children;
			if (allChildren.Count > 0)
			{
				TreeNode c = allChildren[allChildren.Count - 1];
			
				TreeNode treeNodeNew = new TreeNode();
				treeNodeNew.Inner = task;
				treeNodeNew.Expanded = true;

				c.Children.AppendChild(treeNodeNew);
				_gridlength ++;
				return;
			}
			else
			{
				TreeNode n = new TreeNode();
				n.Inner = task;
				n.Expanded = true;
				parentNode.Children.AppendChild(n);
			}
		}

		public TreeModelProvider Tree 
		{
			get	{return this._treeModel;}
		}



		public void ToggleExpanded(int ID)
		{
			TreeNode selected = null;			
			selected = GetTreeNodeByTaskID(_treeModel.PlaceholderRoot, ID);
			if(selected == null)
				return;
			if(selected.Expanded)
				selected.Expanded = false;
			else
				selected.Expanded = true;
		
			// Rows are rebuilt before Changed so listeners see the new visible list.
			RebuildRows();
			RaiseChanged();
		}

		/// <summary>
		/// RebuildRows
		/// Loop through the tree elements, if a child is expanded also add it to the render list.
		/// </summary>
		public void RebuildRows()
		{
			this.renderInfo.Items.Clear();
			alTaskModel.Clear();
			CollectRows(_treeModel.PlaceholderRoot);
			// After a rebuild RowCount is the number of visible rows, not the count of all tasks.
			this._gridlength = renderInfo.Items.Count;
			
		}

		/// <summary>
		/// CollectRows
		///		Recursive method, takes a TreeNode as input, adds a row for each child, and then 
		///		recursively goes through the expanded child nodes.
		/// </summary>
		/// <param name="root"></param>
		public void CollectRows(TreeNode root)
		{
			MPPDataLayer.TaskRecord task;
			StringBuilder sbResources;
			MPPDataLayer.ResourceRecord res;
			bool firstItem;
			StringBuilder sbIcons;
			TaskRow row;
			foreach(TreeNode nChild in root.Children)
			{
				if(nChild.Inner == null)//beginning of tree
					continue;
				task = (MPPDataLayer.TaskRecord)nChild.Inner;	
				sbResources = new StringBuilder();
				if(this._mppAssignments != null)
				{
					firstItem = false;
					foreach (MPPDataLayer.AssignmentRecord a in _mppAssignments)
					{
						if (a.TaskId != task.Id)
							continue;
						res = (MPPDataLayer.ResourceRecord)this._mppResources[a.ResourceId];
						if (res == null)
							continue;
						if(firstItem)
							sbResources.Append(',');
						sbResources.Append(res.Label);
						firstItem = true;
					}
				}

				sbIcons = new StringBuilder();
				// A Stop value of 100 shows the tick icon and skips the constraint check, so such a task
				// never gets icon 3.
				if(task.Stop == 100)
					sbIcons.Append('2');
				else
				{
					foreach (MPPDataLayer.ConstraintRecord c in _mppConstraints)
					{
						if (c.ConstraintId == task.Id && this._mppTasks[c.SecondaryId] != null)
						{
							sbIcons.Append('3');
							break;
						}
					}
				}
				// The notes icon is appended last, after a comma when another icon is already
				// there, giving strings like "2,1" or "3,1".
				if(task.Notes != "")
				{
					if(sbIcons.Length > 0)
						sbIcons.Append(',');
					sbIcons.Append('1');
				}
				row = new TaskRow(task, sbIcons.ToString(), sbResources.ToString(), nChild.HasChildren, nChild.Expanded);

				renderInfo.Add(new RenderItem(row, default(Rectangle)));
				alTaskModel.Add(row);
				// Children are added straight after their parent, so the list is in tree order and
				// collapsed branches are left out.
				if(nChild.HasChildren && nChild.Expanded)
					CollectRows(nChild);
                
			}
		}

		//Exposes the collection responsible for making up the treeview grid
		public ArrayList VisibleRows
		{
			get { return this.alTaskModel;}
		}

		public override RenderItemCollection RenderItems
		{
			get { return this.renderInfo; }
		}

		public override AssignmentBase[] AssignmentViews
		{
			get { return this._assignmentViews; }
		}

		/// <summary>
		/// RowCount
		///		Returns the number of rows that should appear.
		/// </summary>
		public override int RowCount
		{
			get { return this._gridlength;}
		}
	}
}
