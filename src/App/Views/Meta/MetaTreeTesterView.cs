/*
 * Shows a MetaTree for testing. It builds one NodeView per node on a grid by row and position
 * under Root, links views along the tree's branches, draws branch lines coloured and labelled by
 * P1, and adds FOG/VIRUS tags. Init must come first; after that, Redraw adds only the rows that
 * appeared since the last call, tracked by _rowToDrawNext. Clicks on nodes reachable from the root
 * set the clicked node and end WaitForClick. Each frame, Update marks the clicked node, its direct
 * successors and every accessible node through the GL drawer.
 */
using App.Controllers;
using App.Data;
using App.Models;
using System.Collections;
using System.Collections.Generic;
using Unity.Components;
using Unity.Components.Scene;
using UnityEngine;
using UnityEngine.UI;
using Unity.Components.UI;
using System.Linq;

namespace App.Views.Meta
{
	public class MetaTreeTesterView : ActiveComponent
	{
		public List<NodeView> Nodes = new List<NodeView>();
		public Vector2 Offset = new Vector2(200, 300);
		public LineRenderer Line;
		private MetaTree _tree;
		/// <summary>
		/// Maps model nodes to their views; TryAdd keeps the first view if a node is added again.
		/// </summary>
		Dictionary<Node, NodeView> _m2v = new Dictionary<Node, NodeView>();
		public GameObject Root;
		GLDrawer _drawer;
		int _rowToDrawNext;
		NodeView _clickedNode;
		/// <summary>
		/// Names of the lines already created, so later Redraw calls skip them.
		/// </summary>
		List<string> _lines = new List<string>();
		GameObject _linesBase;
		public Text FlowText;
		bool _click;
		/// <summary>
		/// Only valid once a node is set; Init sets it to the root.
		/// </summary>
		public Node ClickedNode => _clickedNode.Node;
		public Transform ClickedTransform => _clickedNode.transform;
		public WorldInScreenDrawer WorldInScreenDrawer;


		public NodeView GetNode(Node node)
		{
			// The indexer throws for a node that has no view yet.
			return _m2v[node];
		}

		private Branch GetBranch(NodeView fromN, NodeView toN)
		{
			var from = fromN.Node;
			var to = toN.Node;
			foreach (var b in from.Next)
			{
				if (b.Destination == to)
				{
					return b;
				}
			}
			// Null when toN is not a direct destination of fromN.
			return null;
		}

		private void SetCurrentNode(Node node)
		{
			_clickedNode = GetNode(node);
		}

		public void Init(MetaTree tree)
		{
			base.Init();
			_drawer = Scene.GetOrCreate<GLDrawer>(Camera.main.gameObject);
			if (Root == null)
			{
				Root = this.gameObject;
			}
			_tree = tree;
			Nodes.Clear();
			Redraw();
			// This runs after Redraw, because GetNode needs the root's view to exist.
			SetCurrentNode(_tree.RootNode);
		}

		public void Redraw()
		{
			// The first call draws every row; if two rows are added later, the next call draws
			// only those two.
			AddToExistingView(_rowToDrawNext, _tree.Rows.Count - 1);
			_rowToDrawNext = _tree.Rows.Count;
		}

		public void AddToExistingView(int startRow, int endRow)
		{
			Nodes.AddRange(AddView(startRow, endRow));
			// Links are made over all views, not only the new ones, so branches from old rows into
			// new rows are connected too.
			foreach (var n in Nodes)
			{
				foreach (var e in n.Node.Next)
				{
					if (_m2v.ContainsKey(e.Destination))
					{
						n.Next.Add(_m2v[e.Destination]);
					}
				}
			}
			CreateLines();
			MakeClickable();
		}

		private void MakeClickable()
		{
			foreach (var n in Nodes)
			{
				Scene.GetOrCreate<ClickableObject>(n.gameObject).OnClick.AddListener(OnClick);
			}
		}

		private void OnClick(ClickableObject s)
		{
			var node = s.GetComponent<NodeView>();
			// Clicks on nodes that are not accessible from the root are ignored.
			if (_tree.AccessibleFromRoot.Contains(node.Node))
			{
				_clickedNode = node;
				_click = true;
			}
		}

		public IEnumerator WaitForClick()
		{
			// The flag is reset first, then the coroutine yields each frame until OnClick sets it.
			_click = false;
			while (!_click)
			{
				yield return null;
			}
		}

		private List<NodeView> AddView(int startRow, int endRow)
		{
			var result = new List<NodeView>();
			for(var i = startRow; i <= endRow; i++)
			{
				var row = _tree.Rows[i];
				for (var j = 0; j < row.Count; j++)
				{
					var node = row[j];
					var n = Create(node);
					n.transform.parent = Root.transform;
					n.transform.localPosition = GetPosition(i, j);
					// The name also serves as half of each line's deduplication key in
					// CreateLines.
					n.name = $"row{i}node{j}_{node.MetaObject.Data.Type}_id={node.Id}";
					if (node.MetaObject.WithFog || node.MetaObject.WithVirus)
					{
						CreateText(n.gameObject).text = $"{(node.MetaObject.WithFog ? " FOG " : "")}{(node.MetaObject.WithVirus ? " VIRUS " : "")}";
					}
					result.Add(n);
					_m2v.TryAdd(node, n);
				}
			}
			return result;
		}

		private void CreateLines()
		{
			if (Line == null)
			{
				return;
			}
			if (_linesBase == null)
			{
				_linesBase = new GameObject("__LinesBase__");
			}
			foreach (var n in Nodes)
			{
				foreach (var next in n.Next)
				{
					var name = n.name + " -> " + next.name;
					if (_lines.Contains(name))
					{
						continue;
					}
					var branch = GetBranch(n, next);
					var lineObject = GameObject.Instantiate(Line.gameObject);
					lineObject.transform.parent = _linesBase.transform;
					var line = lineObject.GetComponent<LineRenderer>();
					line.SetPosition(0, n.transform.position);
					line.SetPosition(1, next.transform.position);
					// Below 30 is green, below 60 yellow, otherwise red; for example 45 is yellow.
					var c = GetBranchColor(branch.Data.P1);
					line.SetColors(c, c);
					lineObject.name = name;
					_lines.Add(lineObject.name);
					var textObject = new GameObject("text");
					textObject.transform.position = (n.transform.position + next.transform.position) / 2;
					textObject.transform.parent = lineObject.transform;
					CreateText(textObject).text = branch.Data.P1.ToString();
				}
			}
		}

		private Color GetBranchColor(int p1)
		{
			if (p1 < 30)
			{
				return Color.green;
			}
			else if (p1 < 60)
			{
				return Color.yellow;
			}
			else
			{
				return Color.red;
			}
		}


		private Vector3 GetPosition(int row, int node)
		{
			// With the default offset, row 2 position 1 lands at (200, 600, 0).
			return new Vector3(Offset.x * node, Offset.y * row, 0);
		}

		private NodeView Create(Node node)
		{
			// The prefab path is chosen by the meta object type.
			var n = Scene.GetOrCreate<NodeView>(SceneFactory.InstantiateOrPrimitive($"MetaGame/{node.MetaObject.Data.Type}"));
			n.Node = node;
			return n;
		}

		private Text CreateText(GameObject obj)
		{
			// Labels are cloned from FlowText and kept over the world object by
			// WorldInScreenDrawer.
			var item = UnityUtils.CloneUIElement(FlowText.gameObject).GetComponent<Text>();
			item.enabled = true;
			WorldInScreenDrawer.Add(obj.transform, item);
			return item;
		}

		private void Update()
		{
			if (_clickedNode == null)
			{
				return;
			}
			// Successors get radius-65 green marks and accessible nodes radius-85 yellow marks, so
			// a node that is both shows two rings.
			foreach (var b in _clickedNode.Node.Next)
			{
				var n = GetNode(b.Destination);
				_drawer.Draw(n.transform.position, 65, Color.green);
			}
			foreach (var n in _tree.AccessibleFromRoot)
			{
				var nv = GetNode(n);
				_drawer.Draw(nv.transform.position, 85, Color.yellow);
			}
			_drawer.DrawCross(_clickedNode.transform.position, 50, Color.green);
		}
	}
}
