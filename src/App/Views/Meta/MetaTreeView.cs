/*
 * Lays out the meta tree's rows of nodes as 3D objects under a scene root, keeps each node
 * drifting inside its cell, and plays the camera and status effects when the tree's root changes.
 * Init binds scene objects and subscribes to the view model and overtip, and OnACEnabled creates
 * the lines root and reparents Root. Redraw runs after each tree change: it drops views of removed
 * nodes, creates missing views, relinks roads, then lays out rows through ReArrangeObjects and
 * GetPosition. Update moves node offsets every frame. Node views live in
 * ActiveComponent._viewModel.Nodes, which Redraw, ReArrangeObjects, Update and the road and flight
 * methods all read.
 */
using System.Collections.Generic;
using App.Controllers;
using App.Models;
using UnityEngine;
using Unity.Components.Events;
using Unity.Components.Scene;
using App.Controllers.Meta;

namespace App.Views.Meta
{
    public class MetaTreeView : BasicView
    {
        // Params
        public int ObjectsDistance = 20;
        /// <summary>
        /// Box that each drifting node wanders in. FillOffsets picks targets inside this box shrunk
        /// by 2 * ObjectRadius per axis, and a zero vector turns wandering off.
        /// </summary>
        public Vector3 ObjectCellSize = new Vector3(20, 20, 20);
        /// <summary>
        /// Node radius. It also sets how far behind its target the camera starts a flight: 2 *
        /// ObjectRadius.
        /// </summary>
        public float ObjectRadius = 60;
        /// <summary>
        /// Forward spacing between successive rows; LineHeightIncrease lowers each farther row by
        /// that much per row.
        /// </summary>
        public int LinesDistance = 50;
        public int LineHeightIncrease = 3;
        /// <summary>
        /// Base drift speed, multiplied by the node's SpeedK and by the SpeedDistribution value.
        /// </summary>
        public float Speed = 10;
        public Vector3 CameraOffset = Vector3.zero;
        public Quaternion CameraRotation = Quaternion.identity;
        /// <summary>
        /// Raised with the chosen node, either from the overtip or straight from a click when Debug
        /// is set.
        /// </summary>
        public WeakEvent<Node> NodeSelected = new WeakEvent<Node>();


        [System.NonSerialized]
        [HideInInspector]
        public bool Debug;
        public float DebugSize = 10;
        [System.NonSerialized]
        [HideInInspector]
        public int[] DebugSizes = new int[] { 1, 3, 5, 3, 4, 5, 4, 1};
        public Material NodeActiveMaterial;
        public Material VirusMaterial;
        public Material EasyRoadMaterial;
        public Material MediumRoadMaterial;
        public Material HardRoadMaterial;
        /// <summary>
        /// Maps the fraction of drift distance still left (1 at the start, 0 on arrival) to a speed
        /// factor.
        /// </summary>
        public AnimationCurve SpeedDistribution;

        public bool DrawDebug;
        public bool DrawBB;

        /// <summary>
        /// Parent for the road lines, created once in OnACEnabled and handed to every
        /// NodeView.Create.
        /// </summary>
        private Transform _linesRoot;

        private Transform _root;
        /// <summary>
        /// Looked up by name on first use and cached. It stays null and is searched again on later
        /// calls while no object named "MetaTreeRoot" exists.
        /// </summary>
        public Transform Root
        {
            get
            {
                if (_root == null)
                {
                    GameObject go = Scene.FindByName("MetaTreeRoot");
                    if (go != null)
                    {
                        _root = go.transform;
                    }
                }
                return _root;
            }
        }

        private Transform _finalRoadsPoint;
        /// <summary>
        /// Same lazy lookup as Root. This transform is the road anchor that the final node's view
        /// uses.
        /// </summary>
        public Transform FinalRoadsPoint
        {
            get
            {
                if (_finalRoadsPoint == null)
                {
                    GameObject go = Scene.FindByName("nucleusRoadsTarget");
                    if (go != null)
                    {
                        _finalRoadsPoint = go.transform;
                    }
                }
                return _finalRoadsPoint;
            }
        }

        private Transform _finalObject;
        /// <summary>
        /// Scene object reused as the final node's view instead of a created one.
        /// </summary>
        public Transform FinalObject
        {
            get
            {
                if (_finalObject == null)
                {
                    GameObject go = Scene.FindByName("nucleusTarget");
                    if (go != null)
                    {
                        _finalObject = go.transform;
                    }
                }
                return _finalObject;
            }
        }

        [SceneBind(isOptional: false)]
        private MetaStatusView _statusView;

        [SceneBind("TRS")]
        public Transform Camera;

        [SceneBind("OgranelleOvertip", isOptional: true)]
        private MetaObjectOvertip _overtip;

        /// <summary>
        /// Extra height added to rows with effective index 2; SecondLineHeight does the same for
        /// index 1.
        /// </summary>
        public int ThirdLineHeight;

        public int SecondLineHeight;

        private MetaTree _tree;
        
        /// <summary>
        /// Node whose drift is paused while the overtip shows it; it is released on hide or on the
        /// next selection.
        /// </summary>
        private NodeView _lastSelected;

        private GameObject _metaVirus;

        /// <summary>
        /// Must run before Redraw: it stores the tree and binds scene fields. The status view
        /// starts disabled and is shown only during DrawNewRoot.
        /// </summary>
        public new void Init(MetaTree tree)
        {
            base.Init();
            SceneBindContainer.BindObjects(this);
            if (_statusView != null)
            {
                _statusView.Init();
                _statusView.Disable();
            }
            _tree = tree;
            ActiveComponent._viewModel.RedrawFinalRoadsRequest.AddListener(OnFinalRoadsRedrawRequest);
            if (_overtip != null)
            {
                _overtip.Init();
                _overtip.Selected.AddListener(OnOvertipNodeSelected);
                _overtip.Hidden.AddListener(OnOvertipWasHidden);
            }
            ActiveComponent._viewModel.FogCleared.AddListener(OnFogCleared);
        }

        /// <summary>
        /// Lets the last selected node resume drifting once the overtip closes.
        /// </summary>
        private void OnOvertipWasHidden()
        {
            if (_lastSelected != null)
            {
                _lastSelected.MovementBlocked = false;
            }
        }

        /// <summary>
        /// Passes the overtip's node out through NodeSelected, then closes the overtip.
        /// </summary>
        private void OnOvertipNodeSelected(MetaObjectOvertip sender)
        {
            NodeSelected.Invoke(sender.Node);
            _overtip.Disable();
        }

        /// <summary>
        /// Hides the tree and destroys the virus object, so the next enable creates a new one.
        /// </summary>
        protected override void OnACDisabled()
        {
            if (Root != null)
            {
                Root.gameObject.SetActive(false);
            }
            if (_overtip != null)
            {
                _overtip.Disable();
            }

            if (_metaVirus != null)
            {
                Destroy(_metaVirus);
                _metaVirus = null;
            }
            if (_statusView != null)
            {
                _statusView.Disable();
            }
            base.OnACDisabled();
        }

        /// <summary>
        /// Root has no null check here, so an object named "MetaTreeRoot" must exist. Lines root
        /// and virus are created only when missing, then Root is parented under this view and the
        /// lines root under Root at zero offset.
        /// </summary>
        protected override void OnACEnabled()
        {
            Root.gameObject.SetActive(true);
            if (_metaVirus == null)
            {
                _metaVirus = SceneFactory.Instantiate("MetaGame/metaVirus");
            }
            if (_linesRoot == null)
            {
                _linesRoot = new GameObject("LinesRoot").transform;
            }
            Root.transform.parent = transform;
            _linesRoot.transform.parent = Root.transform;
            _linesRoot.localPosition = Vector3.zero;
            Camera = Scene.FindByName("TRS").transform;
            base.OnACEnabled();
        }

        /// <summary>
        /// Syncs views with the tree after a root change. Order matters: views of removed nodes
        /// come out of the map before new ones are made, every view's Next list is rebuilt only
        /// after all views exist, and layout runs last.
        /// </summary>
        public void Redraw()
        {
            List<NodeView> removedCache = new List<NodeView>();
            // Removed nodes stop answering clicks and leave the map, but their objects are kept in
            // removedCache so they can fly out.
            foreach (Node removed in _tree.RecentlyRemoved)
            {
                NodeView nv = null;
                if (ActiveComponent._viewModel.Nodes.TryGetValue(removed, out nv))
                {
                    if (nv != null)
                    {
                        removedCache.Add(nv);
                        nv.Selected.RemoveListener(OnNodeSelected);
                    }
                    ActiveComponent._viewModel.Nodes.Remove(removed);
                }
            }

            // Only rows from the root row onward get views, so rows above the root stay without
            // any.
            for (int i = _tree.RootNodeLineIndex; i < _tree.Rows.Count; i++)
            {
                List<Node> line = _tree.Rows[i];
                for (int j = 0; j < line.Count; j++)
                {
                    Node n = line[j];
                    NodeView nodeView = null;
                    bool found = ActiveComponent._viewModel.Nodes.TryGetValue(n, out nodeView);
                    // A map entry whose view is null counts as missing and is made again.
                    if (found && nodeView == null)
                    {
                        ActiveComponent._viewModel.Nodes.Remove(n);
                        found = false;
                    }
                    if (!found)
                    {
                        // The final node takes the scene's FinalObject, turns its sphere collider
                        // on and is marked FixedNode, so layout and drifting leave it in place.
                        if (Logic.IsFinal(n.MetaObject))
                        {
                            FinalObject.transform.parent = Root;
                            FinalRoadsPoint.transform.parent = Root;
                            var col = FinalObject.GetComponent<SphereCollider>();
                            col.enabled = true;
                            nodeView = NodeView.Create(n, _linesRoot, this, FinalObject, FinalRoadsPoint);
                            nodeView.FixedNode = true;
                        }
                        else
                        {
                            nodeView = NodeView.Create(n, _linesRoot, this);
                        }
                        nodeView.transform.parent = Root.transform;
                        ActiveComponent._viewModel.Nodes.Add(n, nodeView);
                        nodeView.Selected.AddListener(OnNodeSelected);
                        FillOffsets(nodeView);
                    }

                    // Effective index counts rows from the root: 0 is the root row, which loses
                    // its dome, and rows 2 and beyond get the other default dome.
                    if (!Logic.IsFinal(n.MetaObject))
                    {
                        int effectiveLineIndex = i - _tree.RootNodeLineIndex;
                        nodeView.transform.localScale = GetNodeScale(effectiveLineIndex);
                        if (effectiveLineIndex == 0)
                        {
                            nodeView.RemoveDome();
                        }
                        else
                        {
                            nodeView.SwitchDefaultDome(effectiveLineIndex > 1);
                        }
                    }
                    nodeView.name = string.Format("{0}_row{1}index{2}", nodeView.Node.MetaObject.Data.Type, i, j);
                    FillOffsets(nodeView);
                }
            }

            // With fewer than 4 rows left from the root, every object tagged FarCameraObjects is
            // destroyed.
            if (_tree.Data.TotalRows - _tree.RootNodeLineIndex < 4)
            {
                var farCameraObjects = GameObject.FindGameObjectsWithTag("FarCameraObjects");
                foreach (var o in farCameraObjects)
                {
                    Destroy(o);
                }
            }

            Utils.SceneData.MakeObjectPersistent(Root);

            // Relinks every view to its children's views. The indexer needs each branch
            // destination to have a view in the map.
            foreach (var kvp in ActiveComponent._viewModel.Nodes)
            {
                NodeView n = kvp.Value;
                n.Next.Clear();
                foreach (Branch b in n.Node.Next)
                {
                    n.Next.Add(ActiveComponent._viewModel.Nodes[b.Destination]);
                }
                n.CreateLines();
            }
            // The current root cannot be clicked again.
            ActiveComponent._viewModel.Nodes[_tree.RootNode].MakeNotClickable();

            // The clear only empties the list; the move-out coroutines already hold the
            // transforms.
            PlayUnusedMovingOutEffect(removedCache);
            removedCache.Clear();

            ReArrangeObjects();
            StartCoroutine(DrawNewRoot());
        }

        /// <summary>
        /// Runs the arrival sequence with clicks off: 1 s of flight, root effects, 1 s more if the
        /// root has or had fog, virus feedback, 2 s, then the optional status view. Without fog or
        /// status view that is 3 s before NewRootDrawed.
        /// </summary>
        private System.Collections.IEnumerator DrawNewRoot()
        {
            // Worked out once at the start, before the waits. Shown only outside the tutorial and
            // after at least one gameplay step.
            bool showStatusView = !Logic.IsTutorial(ActiveComponent._model) && ActiveComponent._model.GameplaySteps.Count > 0;
            ClickableObject.IsActive = false;
            // A 2 s flight, of which only the first second passes before effects start.
            PlayEndFlightToNode(ActiveComponent._viewModel.Nodes[_tree.RootNode], 2);
            yield return new WaitForSeconds(1);

            ActiveComponent._viewModel.RootNodeEffectsPlayStart.Invoke();
            _tree.RootNode.MetaObject.FireUpdated();

            if (_tree.RootNode.MetaObject.WithFog || _tree.RootNode.MetaObject.WasWithFog)
            {
                Unity.Components.SoundsManager.Sound.PlayUI(SoundConfig.FogDissapear);
                yield return new WaitForSeconds(1);
            }

            if (_tree.RootNode.MetaObject.WithVirus)
            {
                ActiveComponent._viewModel.FeedbackRequest.Invoke(ScreenFeedback.Negative);
                ActiveComponent._viewModel.Nodes[_tree.RootNode].ShowVirusExplosion();
                Unity.Components.SoundsManager.Sound.PlayUI(SoundConfig.ArrivingOnVirusOrgannelle);
            }
            yield return new WaitForSeconds(2);

            if (_statusView != null && showStatusView)
            {
                _statusView.UpdateData(_tree.RootNodeLineIndex, _tree.Data.TotalRows);
                _statusView.Enable();
                yield return StartCoroutine(_statusView.Redraw());
                _statusView.Disable();
            }

            // Clicks come back only after every wait, including the status view's redraw.
            ClickableObject.IsActive = true;
            if (ActiveComponent._viewModel != null)
            {
                ActiveComponent._viewModel.NewRootDrawed.Invoke();
            }
        }

        private void OnFogCleared()
        {
            Unity.Components.SoundsManager.Sound.PlayUI(SoundConfig.FogDissapear);
        }
       
        /// <summary>
        /// Rows with effective index 2 are scaled to 6.5; all other rows are scaled to 10.
        /// </summary>
        private Vector3 GetNodeScale(int effectiveLineIndex)
        {
            return effectiveLineIndex == 2
                ? Vector3.one * 10 * 0.65f
                : Vector3.one * 10;
        }

        /// <summary>
        /// Outside Debug, a click moves the drift pause from the previous node to this one and
        /// shows the overtip; in Debug it raises NodeSelected at once.
        /// </summary>
        private void OnNodeSelected(NodeView s)
        {
            if (s != null)
            {
                if (!Debug)
                {
                    if (_lastSelected != null)
                    {
                        _lastSelected.MovementBlocked = false;
                    }
                    s.MovementBlocked = true;
                    _lastSelected = s;
                    if (_overtip != null)
                    {
                        _overtip.UpdateData(s);
                        _overtip.Enable();
                    }
                }
                else
                {
                    NodeSelected.Invoke(s.Node);
                }
            }
        }

        /// <summary>
        /// Gives each visible, non-fixed view its NodePosition and snaps it there. Rows without
        /// views are skipped and do not advance totalLinesCounter, so that counter counts only
        /// visible rows.
        /// </summary>
        private void ReArrangeObjects()
        {
            // Sized to TotalRows and indexed by row, so Rows.Count is expected not to exceed
            // TotalRows.
            DebugSizes = new int[_tree.Data.TotalRows];
            int totalLinesCounter = 0;
            for (int i = 0; i < _tree.Rows.Count; i++)
            {
                int rowIndex = 0;
                int rowSize = 0;
                var currentRow = _tree.Rows[i];
                for (int j = 0; j < currentRow.Count; j++)
                {
                    var node = currentRow[j];
                    NodeView rowNodeView;
                    if (ActiveComponent._viewModel.Nodes.TryGetValue(node, out rowNodeView) && rowNodeView != null)
                    {
                        rowSize++;
                    }
                }
                // rowSize includes the fixed final node, but rowIndex below advances only for
                // non-fixed views, so the final node takes no slot yet still widens its row's
                // centering.
                if (rowSize != 0)
                {
                    DebugSizes[i] = rowSize;
                    for (int j = 0; j < currentRow.Count; j++)
                    {
                        var node = currentRow[j];
                        NodeView nodeView;
                        ActiveComponent._viewModel.Nodes.TryGetValue(node, out nodeView);
                        if (nodeView != null && !nodeView.FixedNode)
                        {
                            FillOffsets(nodeView);
                            int lineIndex = i;
                            // If the root is the first row of a tree that is not small, every row
                            // is placed one line further along.
                            if (_tree.RootNodeLineIndex == 0 && !Logic.IsSmallTree(_tree))
                            {
                                lineIndex += 1;
                            }
                            // linesCount is TotalRows - 1. With TotalRows 8, a row at line index 2
                            // sits 7 - 1 - 2 = 4 lines from the center in GetPosition.
                            NodePosition pos = new NodePosition(lineIndex, rowIndex, rowSize, _tree.Data.TotalRows - 1, totalLinesCounter);
                            nodeView.NodePosition = pos;
                            UpdateTransformPosition(nodeView);
                            rowIndex++;
                        }
                    }
                    totalLinesCounter++;
                }
            }
        }

        /// <summary>
        /// Rebuilds the roads of every viewed node that branches into the final node, so they aim
        /// at the final object again.
        /// </summary>
        private void OnFinalRoadsRedrawRequest()
        {
            Node finalNode = Logic.GetFinalNode(_tree);
            NodeView finalNodeView = null;
            if (finalNode != null && ActiveComponent._viewModel.Nodes.TryGetValue(finalNode, out finalNodeView))
            {   
                foreach (Branch b in finalNode.FromOthers)
                {
                    NodeView prevNodeView;
                    if (ActiveComponent._viewModel.Nodes.TryGetValue(b.Start, out prevNodeView))
                    {
                        prevNodeView.DestroyLines();
                        prevNodeView.CreateLines();
                    }
                }
            }
        }
        
        /// <summary>
        /// Drifts each node that is not paused, not fixed, not in the root row and has a nonzero
        /// drift distance. On arrival within 0.01 it gets a new target and continues.
        /// </summary>
        private void Update()
        {
            if (!IsEnabled)
            {
                return;
            }
            foreach (var kvp in ActiveComponent._viewModel.Nodes)
            {
                NodeView node = kvp.Value;
                if (!node.MovementBlocked && !node.FixedNode && node.NodePosition.EffectiveLineIndex > 0 && node.OffsetDistance != 0)
                {
                    float distBetweenPoints = Vector3.Distance(node.Offset, node.TargetOffset);
                    if (distBetweenPoints <= 0.01)
                    {
                        FillOffsets(node);
                    }
                    // Example: OffsetDistance 40 and 10 left gives the curve value at 0.25, which
                    // scales the MoveTowards step along with Speed and SpeedK.
                    float speedK = SpeedDistribution.Evaluate(distBetweenPoints / node.OffsetDistance);
                    Vector3 newOffsetPos = Vector3.MoveTowards(node.Offset, node.TargetOffset, Time.smoothDeltaTime * Speed * node.SpeedK * speedK);
                    node.Offset = newOffsetPos;
                    UpdateTransformPosition(node);
                }
            }
        }

        /// <summary>
        /// Grid position first; the drift offset is added only outside the root row.
        /// </summary>
        private void UpdateTransformPosition(NodeView nv)
        {
            nv.transform.position = GetPosition(nv.NodePosition);
            if (nv.NodePosition.EffectiveLineIndex > 0)
            {
                nv.transform.position += nv.Offset;
            }
        }

        /// <summary>
        /// Starts a new drift leg: the offset snaps to the old target, a random new target is
        /// picked inside the cell shrunk by the node diameter, and SpeedK is drawn from 0.5 to 1. A
        /// cell of 200 with radius 60 leaves 80 per axis.
        /// </summary>
        private void FillOffsets(NodeView nodeView)
        {
            if (ObjectCellSize != Vector3.zero)
            {
                Vector3 diameterVector = new Vector3(ObjectRadius, ObjectRadius, ObjectRadius) * 2;
                nodeView.LastOffset = nodeView.TargetOffset;
                nodeView.Offset = nodeView.LastOffset;
                nodeView.TargetOffset = UnityUtils.GetRandomVector3(ObjectCellSize - diameterVector);
                nodeView.SpeedK = UnityEngine.Random.value / 2 + 0.5f;
                nodeView.OffsetDistance = Vector3.Distance(nodeView.LastOffset, nodeView.TargetOffset);
            }
        }

        /// <summary>
        /// Does nothing for a node without a view. Otherwise it plays the move sound and moves the
        /// camera to the node's roads anchor over length seconds.
        /// </summary>
        public void PlayStartFlightToNode(Node node, float length)
        {
            if (node == null || !ActiveComponent._viewModel.Nodes.ContainsKey(node))
            {
                return;
            }
            Unity.Components.SoundsManager.Sound.PlayUI(SoundConfig.MovingToOrgannelle);
            StartCoroutine(UnityUtils.MoveTransform(Camera, ActiveComponent._viewModel.Nodes[node].RoadsAnchor.position, length));
        }

        /// <summary>
        /// Rotation is set first because the start point uses Camera.forward: with ObjectRadius 60
        /// the camera starts 120 units behind the target and then moves in over length seconds.
        /// </summary>
        private void PlayEndFlightToNode(NodeView node, float length)
        {
            Camera.rotation = CameraRotation;
            Vector3 pos = GetCameraPosition(node);
            Camera.transform.position = pos - 2 * ObjectRadius * Camera.forward;
            StartCoroutine(UnityUtils.MoveTransform(Camera, pos, length));
        }
      
        /// <summary>
        /// Drops each view 400 units along -Root.up over 1 s, after removing its lines.
        /// </summary>
        private void PlayUnusedMovingOutEffect(List<NodeView> nodes)
        {
            float length = 400f;
            foreach (var n in nodes)
            {
                n.DestroyLines();
                Vector3 finalPosition = n.transform.position - Root.up * length;
                StartCoroutine(UnityUtils.MoveTransform(n.transform, finalPosition, 1f, true));
            }
        }

        /// <summary>
        /// A null node gives the world origin.
        /// </summary>
        private Vector3 GetCameraPosition(NodeView node)
        {
            if (node == null)
            {
                return Vector3.zero;
            }
            return node.transform.position + CameraOffset;
        }

        private Vector3 GetPosition(NodePosition nodePosition)
        {
            int lineIndex = nodePosition.LineIndex;
            int linesCount = nodePosition.LinesCount;
            int lineSize = nodePosition.LineSize;
            int objectIndex = nodePosition.ObjectIndex;
            int effectiveLineIndex = nodePosition.EffectiveLineIndex;
            return GetPosition(lineIndex, objectIndex, lineSize, linesCount, effectiveLineIndex);
        }

        /// <summary>
        /// Rows farther from the last line sit LinesDistance forward and LineHeightIncrease lower
        /// per step. Example with defaults: 4 lines from the center gives 200 forward and 12 down.
        /// </summary>
        public Vector3 GetPosition(int lineIndex, int objectIndex, int lineSize, int linesCount, int effectiveLineIndex)
        {
            int linesFromCenter = linesCount - 1 - lineIndex;
            Vector3 position = Root.position + Root.forward * (linesFromCenter * LinesDistance);
            position -= Root.up * linesFromCenter * LineHeightIncrease;
            if (effectiveLineIndex == 2)
            {
                position += Root.up * ThirdLineHeight;
            }
            if (effectiveLineIndex == 1)
            {
                position += Root.up * SecondLineHeight;
            }
            // Root and first rows are centered: lineSize 3 with ObjectsDistance 20 gives shift 20
            // and x positions -20, 0 and 20.
            if (effectiveLineIndex <= 1)
            {
                float shift = (lineSize - 1) * ObjectsDistance / 2f;
                float rightShift = 0;
                position += Root.right * (rightShift + (objectIndex * ObjectsDistance - shift));
            }
            else
            {
                // lineSize / 2 is integer division, so mid is 1 for 3 and 2 for 4, which puts
                // indices at -1..1 and -2..1.
                int mid = Mathf.CeilToInt(lineSize / 2);
                int index = objectIndex - mid;
                float commonShift = 0;
                // Even rows other than the last get a half-spacing shift, using integer division
                // (20 gives 10), so neighboring rows interleave.
                if (effectiveLineIndex != linesCount - 1)
                {
                    if (effectiveLineIndex % 2 == 0)
                    {
                        commonShift = ObjectsDistance / 2;
                    }
                }
                position += Root.right * (index * ObjectsDistance + commonShift);
            }
            return position;
        }

        void OnDrawGizmos()
        {
            if (!DrawDebug || Root == null)
            {
                return;
            }

            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(Root.position, DebugSize * 1.5f);
            Gizmos.DrawLine(Root.position, Root.position + Root.right * DebugSize * 2);

            // These three use one object per line, and linesCount shrinks with each line, so each
            // one lands at linesFromCenter 0.
            Vector3 endPos = GetPosition(DebugSizes.Length - 1, 0, 1, DebugSizes.Length, 1);
            Vector3 prevPos = GetPosition(DebugSizes.Length - 2, 0, 1, DebugSizes.Length - 1, 1);
            Vector3 prevPrevPos = GetPosition(DebugSizes.Length - 3, 0, 1, DebugSizes.Length - 2, 1);
            Gizmos.DrawSphere(endPos, DebugSize * 1.1f);
            Gizmos.DrawSphere(prevPos, DebugSize * 1.1f);
            Gizmos.DrawSphere(prevPrevPos, DebugSize * 1.1f);

            Gizmos.color = Color.blue;
            Gizmos.DrawLine(Root.position, Root.position + Root.forward * DebugSize * 2);

            Gizmos.color = Color.green;
            for (int i = 0; i < DebugSizes.Length; i++)
            {
                int rowSize = DebugSizes[i];
                for (int j = 0; j < rowSize; j++)
                {
                    Vector3 lastPos = GetPosition(i, j, rowSize, DebugSizes.Length, i);
                    Gizmos.color = Color.yellow;
                    Gizmos.DrawSphere(lastPos, DebugSize);
                    if (DrawBB)
                    {
                        // Outer box is the full cell; the inner green box is the area FillOffsets
                        // picks drift targets from.
                        Gizmos.DrawWireCube(lastPos, ObjectCellSize);
                        Vector3 diameterVector = new Vector3(ObjectRadius, ObjectRadius, ObjectRadius) * 2;
                        Gizmos.color = Color.green;
                        Gizmos.DrawWireCube(lastPos, ObjectCellSize - diameterVector);
                    }
                }
            }

            Gizmos.color = Color.green;
            Vector3 endPos2 = GetPosition(0, 0, 1, 8, 0);
            Gizmos.DrawWireSphere(endPos2, DebugSize * 1.1f);
        }
    }
}
