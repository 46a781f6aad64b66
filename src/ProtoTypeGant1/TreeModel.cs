/*
 * Keeps a tree of nodes, each holding any object and an expanded flag, under an empty root that
 * TreeModelProvider creates. Each node's children live in a collection owned by that node.
 * Appending through the collection sets the child's Parent to the owner, so Parent is set only for
 * nodes added that way. Children stay in the order they were appended.
 */
using System.Collections;

namespace TreeModel
{
	/// <summary>
	/// Holds a task tree under a root that carries no task of its own.
	/// </summary>
	public class TreeModelProvider
	{
		private TreeNode placeholderRoot = new TreeNode();

		public TreeNode PlaceholderRoot
		{
			get { return placeholderRoot; }
		}
	}

	public class TreeNode
	{
		private object inner;
		private bool expanded;
		private TreeNode parent;
		private TreeNodeCollection children;

		public TreeNode()
		{
			// The collection gets its owner here because AppendChild makes this node the Parent of
			// each child.
			children = new TreeNodeCollection(this);
		}

		public object Inner
		{
			get { return inner; }
			set { inner = value; }
		}

		public bool Expanded
		{
			get { return expanded; }
			set { expanded = value; }
		}

		public TreeNodeCollection Children
		{
			get { return children; }
		}

		public TreeNode Parent
		{
			get { return parent; }
			set { parent = value; }
		}

		public bool HasChildren
		{
			get { return children.Count > 0; }
		}
	}

	public class TreeNodeCollection : IEnumerable
	{
		private TreeNode owner;
		private ArrayList nodes = new ArrayList();

		public TreeNodeCollection(TreeNode owner)
		{
			this.owner = owner;
		}

		public void AppendChild(TreeNode node)
		{
			node.Parent = owner;
			nodes.Add(node);
		}

		public int Count
		{
			get { return nodes.Count; }
		}

		public TreeNode this[int index]
		{
			get { return (TreeNode)nodes[index]; }
		}

		public IEnumerator GetEnumerator()
		{
			return nodes.GetEnumerator();
		}
	}
}
