/*
 * Keeps a pathfinding graph that mirrors this object's direct children, each of which carries a
 * GraphNode. The graph is built lazily: most public calls run TryBuildGraph first, BuildGraph
 * creates one Node per child, and SyncConnections turns every GraphNode's serialized OutLinks into
 * arcs. Editing methods change OutLinks and the children, then rebuild the graph so it matches
 * them. GenerateSquareBoard replaces all children with a grid linked to its four neighbours, and
 * GetPath runs AStar over the current graph.
 */
using Unity.Components.Logs;
using Unity.Components.Pathfinding;
using Unity.Components.Scene;
using UnityEngine;
using UnityEngine.UI;

public class GraphController : MonoBehaviour {
	Graph _graph;

	public System.Collections.Generic.List<Node> Nodes { get { TryBuildGraph (); return _graph.Nodes; } }

	/// <summary>
	/// Builds only while _graph is null, so children added later are not seen until RebuildGraph
	/// clears it.
	/// </summary>
	public void TryBuildGraph(){
		if (_graph == null) {
			Log.Debug ("building graph");
			_graph = BuildGraph ();
			SyncConnections ();
			Log.Debug ("building graph done with {0} nodes" , _graph.Nodes.Count);
		}
	}

	public void ClearDeadLinks(){
			foreach(var n in GetComponentsInChildren<GraphNode>()){
				RemoveNulls(n.OutLinks);
			}
	}

	/// <summary>
	/// Removes nulls in place: i counts the original entries and k advances only past kept ones,
	/// e.g. [a,null,b] removes index 1 and leaves [a,b]. Unity's == also treats destroyed nodes as
	/// null.
	/// </summary>
	void RemoveNulls(System.Collections.Generic.List<GraphNode> n){
			int i = 0;
			int k = 0;
			for(var j=n.Count;i<j;i++){
							if(n[k]==null)
									n.RemoveAt(k);
							else
									k++;
			}
	}

	public void RebuildGraph(){
		_graph = null;
		TryBuildGraph ();
	}

	public Graph BuildGraph(){
		Log.Debug ("building graph");
		var graph = new Graph ();
		int i = 0;
		// Children are visited in hierarchy order, renamed Node0, Node1 and so on, and that order
		// becomes the node order used by ConnectLinear.
		foreach (Transform t in transform) {
			var nodeV = t.gameObject.GetOrCreate<GraphNode> ();
			t.name = "Node"+i;
			i++;
			// The returned Node is stored back on the GraphNode; SyncConnections and GetPath reach
			// graph nodes through it.
			nodeV.Node = graph.AddNode ( nodeV );
		}
		
		return graph;
	}
	
	public void GenerateSquareBoard( int size ){
		// ClearConnections builds the graph first when none exists yet.
		ClearConnections ();
		var i =0 ;
		// The count is taken first and child 0 is destroyed each pass, because DestroyImmediate
		// removes the child at once and shifts the indexes.
		var childs = transform.childCount;
		for ( i=0;i < childs;i++ )
			DestroyImmediate ( transform.GetChild ( 0 ) .gameObject  );
		
		var grid = new GraphNode[size , size];
		const float spacing = 100f;
		for ( var j=0;j < size; j++ ){
			for ( var k=0;k < size; k++){
				var o = App.Controllers.SceneFactory.InstantiateOrPrimitive ( "" );
				o.transform.parent = transform;
				
				// Grid cells lie 100 units apart on the XY plane, e.g. j=2, k=1 is placed at
				// (200,100,0).
				o.transform.position = new Vector3 ( spacing * j , spacing * k , 0f);
				
				var node = o.gameObject.GetOrCreate<GraphNode>();
				grid[j,k] = node;
			}}
		
		for ( var j=0;j < size; j++ ){
			for ( var k=0;k < size; k++){
				var sel = grid[j,k];
				var outLinks = sel.OutLinks;
				
				// At a border the clamped index returns the node itself, which then enters its own
				// OutLinks; Connect later ignores such self links.
				TryAdd( outLinks , Get( grid , j+1 , k ) );
				TryAdd( outLinks , Get( grid , j-1 , k ) );
				TryAdd( outLinks , Get( grid , j , k +1 ) );
				TryAdd( outLinks , Get( grid , j , k -1 ) );
			}}
		
		// The old graph still refers to the destroyed children, so it is dropped and built again
		// from the new grid.
		RebuildGraph ();
	}
	
	 /// <summary>
	 /// Clamps out-of-range indexes to the nearest edge cell instead of returning null.
	 /// </summary>
	 GraphNode Get( GraphNode[,] ar , int i , int j ){
		var x = Mathf.Clamp ( i , 0 , ar.GetLength ( 0 ) -1 );
		var y = Mathf.Clamp ( j , 0 , ar.GetLength ( 1 ) -1 );
		return ar[x,y];
	}
	
	 void TryAdd( System.Collections.Generic.List<GraphNode> list , GraphNode node ){
		if ( node == null )
			return ;
		if ( list.Contains ( node ) )
			return ;
		
		list.Add ( node );
		
	}
	
	/// <summary>
	/// Each non-null out link becomes arcs through Connect, which needs the target's Node to have
	/// been set by BuildGraph.
	/// </summary>
	public void SyncConnections(){
		for (var i = 0; i < _graph.Nodes.Count; i++) {
			var a = _graph.Nodes[ i ];
			foreach ( var b in a.DataNode.OutLinks ){
				if ( b != null )
					Connect(a,b.Node);
			}
		}
	}
	
	/// <summary>
	/// Also empties the serialized OutLinks, so a later SyncConnections creates no arcs until links
	/// are added again.
	/// </summary>
	public void ClearConnections(){
		TryBuildGraph ();
		for (var i = 0; i < _graph.Nodes.Count; i++) {
			_graph.Nodes [i].IncomingArcs.Clear ();
			_graph.Nodes [i].OutgoingArcs.Clear ();
			_graph.Nodes [i].DataNode.OutLinks.Clear ();
		}
		_graph.Arcs.Clear();
	}
	
	 /// <summary>
	 /// Self links are skipped; otherwise arcs of cost 1 are added and the link is recorded in both
	 /// nodes' OutLinks, keeping them symmetric.
	 /// </summary>
	 void Connect(Node a , Node b){
		if ( ReferenceEquals ( a,b))
			return;
		_graph.Add2Arcs(a, b, 1);
		
		if ( !a.DataNode.OutLinks.Contains ( b.DataNode ) )
			a.DataNode.OutLinks.Add ( b.DataNode );
		if ( !b.DataNode.OutLinks.Contains ( a.DataNode ) )
			b.DataNode.OutLinks.Add ( a.DataNode );

	}
	
	/// <summary>
	/// Chains the nodes in child order, 0-1, 1-2 and so on; with fewer than two nodes nothing is
	/// connected.
	/// </summary>
	public void ConnectLinear(){
		TryBuildGraph ();
		for ( var i=1;i < _graph.Nodes.Count; i++ ){
			var a = _graph.Nodes[ i-1 ];
			var b = _graph.Nodes[ i ];
			Connect ( a , b );
		}
	}
	
	public GraphNode GetRandomNode(){
		TryBuildGraph ();
		GraphNode result = null;
		if ( _graph.Nodes.Count > 0 )
			result = _graph.Nodes[ UnityEngine.Random.Range ( 0 , _graph.Nodes.Count ) ].DataNode;
		return result ;
	}
	

	/// <summary>
	/// The new object is parented here, but if a graph already exists TryBuildGraph does nothing,
	/// so the point gets no Node until RebuildGraph.
	/// </summary>
	public GraphNode AddPoint () {
        var go = new GameObject ();
		var nodeObject = go.AddComponent<GraphNode> ();
        go.transform.parent = transform;
		TryBuildGraph();
		return nodeObject;
	}
	
	public Node[] GetPath(Node from , Node to){
		TryBuildGraph ();
		if ( _graph == null ) return null ;
		var search = new AStar(_graph);
		search.SearchPath(from, to);
        return search.PathByNodes;

	}

	public Node[] GetPath(GraphNode from , GraphNode to){
		// Null endpoints return null before any graph work.
		if ( from == null || to == null ) return null ;
		TryBuildGraph ();
        return GetPath ( from.Node , to.Node );
	}

	/// <summary>
	/// Each node is drawn as a yellow sphere of radius 2, with a white line for every outgoing arc.
	/// </summary>
	void OnDrawGizmos (){
		TryBuildGraph ();
		foreach ( var node in _graph.Nodes) {
			
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireSphere ( node.PositionV3 , 2f );
			Gizmos.color = Color.white;
			foreach ( var arc in node.OutgoingArcs ) {
				Gizmos.DrawLine(arc.StartNode.PositionV3 , arc.EndNode.PositionV3);
			}
		}
	}



}
