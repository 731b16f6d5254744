/*
 * Represents one node of a meta-game tree in the scene. Create either builds a dome holding the
 * node type's model and an optional fog overlay, or adopts a given object. Init then records the
 * tree view and lines root, sets up three dome renderers, listens for data and redraw requests,
 * and makes the node selectable by click or by aim trigger, each of which raises Selected. Redraw
 * tints a "dots" renderer by fog and virus state, CreateLines draws roads to the Next views
 * coloured by branch P1, and focus enter and exit swap between dome renderers. OnDestroy undoes
 * the listeners and lines.
 */
using System.Collections.Generic;
using App.Controllers;
using App.Models;
using JetBrains.Annotations;
using Unity.Components.Events;
using Unity.Components.Scene;
using UnityEngine;

namespace App.Views.Meta
{
    public class NodeView : ActiveComponent
    {
        public WeakEvent<NodeView> Selected = new WeakEvent<NodeView>();
        public MeshRenderer MeshRenderer;

        public bool MovementBlocked;
        public Vector3 Offset = Vector3.zero;
        public Vector3 LastOffset = Vector3.zero;
        public Vector3 TargetOffset = Vector3.zero;

        public bool FixedNode;

        public float OffsetDistance;
        public float SpeedK;

        public List<NodeView> Next = new List<NodeView>();
        public Node Node;
        public NodePosition NodePosition;

        private Transform _linesRoot;
        private MetaTreeView _treeView;
        private ClickableObject _co;
        private TargetedUI _tu;

        /// <summary>
        /// Lines owned by this node, one per entry of Next; CreateLines fills the list only when it
        /// is empty, and DestroyLines destroys the lines and clears it.
        /// </summary>
        private readonly List<ScaledLineOr> _lines = new List<ScaledLineOr>();

        public GameObject Fog;
        public GameObject Object;

        private MeshRenderer _currentDefaultDome;
        private MeshRenderer _domeNormal;
        private MeshRenderer _domeActive;
        private MeshRenderer _domePassive;
        public Transform RoadsAnchor;

        public void Init([NotNull] Node node, Transform linesRoot, MetaTreeView treeView, Transform roadsAnchor)
        {
            // Base setup runs first; MakeClickable below reads _treeView, so it has to come after
            // the assignments.
            OnInit();

            _linesRoot = linesRoot;
            _treeView = treeView;

            InitDomes();

            RoadsAnchor = roadsAnchor;
            // Without a separate anchor, roads start and end at the node's own transform.
            if (RoadsAnchor == null)
            {
                RoadsAnchor = transform;
            }

            Node = node;
            Node.MetaObject.Updated.AddListener(OnDataUpdated);

            if (_viewModel != null)
            {
                _viewModel.RedrawMetaObjectRequest.AddListener(Redraw);
            }

            // Redraw runs last so the first material and fog state reflect the node's current
            // data.
            MakeClickable();
            Redraw();
        }

        private void OnDestroy()
        {
            if (_co != null)
            {
                _co.OnClick.RemoveListener(OnClick);
            }

            // Assumes Init has run, since Node is only set there.
            Node.MetaObject.Updated.RemoveListener(OnDataUpdated);
            if (_viewModel != null)
            {
                _viewModel.RedrawMetaObjectRequest.RemoveListener(Redraw);
            }
            DestroyLines();
        }

        [NotNull]
        public static NodeView Create(Node node, Transform lineBase, MetaTreeView treeView)
        {
            return Create(node, lineBase, treeView,
                null,
                null // roadsAnchor
            );
        }

        [NotNull]
        public static NodeView Create(Node node, Transform lineBase, MetaTreeView treeView,
            [CanBeNull] Transform obj, [CanBeNull] Transform roadsAnchor)
        {
            GameObject go;

            GameObject fog = null;
            GameObject goMetaObject = null;
            if (obj == null)
            {
                GameObject dome = SceneFactory.Instantiate("MetaGame/dome");

                // The model is chosen by the meta object's type name and is parented at the dome's
                // origin with no extra rotation.
                GameObject typeModel =
                    SceneFactory.InstantiateOrPrimitive("MetaGame/" + node.MetaObject.Data.Type);

                typeModel.transform.parent = dome.transform;
                typeModel.transform.localPosition = Vector3.zero;
                typeModel.transform.localRotation = Quaternion.identity;

                goMetaObject = typeModel.gameObject;

                // Copying the dome's Rotater settings makes the model spin the same way as the
                // dome around it.
                Rotater rDome = dome.GetOrCreate<Rotater>();
                if (rDome != null)
                {
                    Rotater r = goMetaObject.GetOrCreate<Rotater>();
                    r.RandomBase = rDome.RandomBase;
                    r.Random = rDome.Random;
                    r.direction = rDome.direction;
                }

                if (node.MetaObject.WithFog)
                {
                    // With fog, the model is hidden until RemoveFog reactivates it. Fog and Object
                    // are only filled on this path, so an adopted object never has fog.
                    goMetaObject.SetActive(false);
                    fog = SceneFactory.Instantiate("MetaGame/fog");
                    fog.transform.parent = dome.transform;
                    fog.transform.localPosition = Vector3.zero;
                    fog.transform.localRotation = Quaternion.identity;
                }

                go = dome;
            }
            else
            {
                go = obj.gameObject;
            }

            NodeView nv = go.GetOrCreate<NodeView>();
            nv.MeshRenderer = go.transform.FindInChildren<MeshRenderer>("dots");
            nv.Fog = fog;
            nv.Object = goMetaObject;

            nv.Init(node, lineBase, treeView, roadsAnchor);

            return nv;
        }

        private void OnDataUpdated(MetaObject sender)
        {
            Redraw();
        }

        /// <summary>
        /// Cases: a fogged node keeps NodeActiveMaterial; a cleared node with a virus gets
        /// VirusMaterial and otherwise NodeActiveMaterial, and any leftover fog is removed. Nothing
        /// changes when there is no "dots" renderer.
        /// </summary>
        private void Redraw()
        {
            if (MeshRenderer != null)
            {
                Material mm = _treeView.NodeActiveMaterial;

                if (!Node.MetaObject.WithFog)
                {
                    if (Node.MetaObject.WithVirus)
                    {
                        mm = _treeView.VirusMaterial;
                    }

                    RemoveFog();
                }

                MeshRenderer.material = mm;
            }
        }

        public void RemoveFog()
        {
            // Fog is nulled after its destruction is scheduled one second later, so the animation
            // plays once and repeated Redraw calls do nothing.
            if (Fog != null)
            {
                Object.SetActive(true);
                Animator au = Fog.GetComponent<Animator>();
                au.enabled = true;
                au.Play("FogDissapear");

                Destroy(Fog, 1f);
                Fog = null;
            }
        }

        public void ShowVirusExplosion()
        {
            GameObject expl = SceneFactory.Instantiate("MetaGame/explosion");
            expl.transform.position = transform.position;
            // A random orientation gives each explosion a different look; the object is destroyed
            // one second later.
            expl.transform.rotation = Random.rotation;

            expl.GetComponent<Animator>().Play("explosion");
            Destroy(expl, 1f);
        }

        private void OnTriggerActivated(TargetedUI s)
        {
            Selected.Invoke(this);
        }

        private void OnClick(ClickableObject s)
        {
            Selected.Invoke(this);
        }

        /// <summary>
        /// Reverses MakeClickable and also destroys the collider; the listeners are removed before
        /// each component is destroyed.
        /// </summary>
        public void MakeNotClickable()
        {
            if (_co != null)
            {
                _co.OnClick.RemoveListener(OnClick);
                Destroy(_co);
            }

            if (_tu != null)
            {
                _tu.OnActivated.RemoveListener(OnTriggerActivated);
                Destroy(_tu);
            }

            Collider col = GetComponent<Collider>();
            if (col != null)
            {
                Destroy(col);
            }
        }

        private void MakeClickable()
        {
            if (_co == null)
            {
                _co = gameObject.GetOrCreate<ClickableObject>();
                _co.OnClick.AddListener(OnClick);
                _co.OnEnter.AddListener(o => { OnFocusEnter(); });
                _co.OnExit.AddListener(o => { OnFocusExit(); });
            }

            // The aim-driven TargetedUI is added only outside debug mode and when an aim is
            // presented; both paths route focus into the dome highlight.
            if (!_treeView.Debug && _viewModel.IsAimPresented && _tu == null)
            {
                _tu = gameObject.GetOrCreate<TargetedUI>();
                _tu.TryToInit();
                _tu.OnActivated.AddListener(OnTriggerActivated);
                _tu.Target.AimTrigger.OnEnter.AddListener(o => { OnFocusEnter(); });
                _tu.Target.AimTrigger.OnExit.AddListener(o => { OnFocusExit(); });
            }
        }

        private Material GetBranchMaterial(int p1)
        {
            // Thresholds on P1: below 30 is easy, 30 to 59 is medium, and 60 and above is hard.
            // For example, 45 gives MediumRoadMaterial.
            if (p1 < 30)
            {
                return _treeView.EasyRoadMaterial;
            }

            if (p1 < 60)
            {
                return _treeView.MediumRoadMaterial;
            }

            return _treeView.HardRoadMaterial;
        }

        [CanBeNull]
        private Branch GetBranch(NodeView fromN, NodeView toN)
        {
            Node fromNode = fromN.Node;
            Node toNode = toN.Node;

            // Returns the first branch out of this node whose destination is the other view's
            // node, or null when none leads there.
            foreach (Branch b in fromNode.Next)
            {
                if (b.Destination == toNode)
                {
                    return b;
                }
            }

            return null;
        }

        public void DestroyLines()
        {
            foreach (ScaledLineOr line in _lines)
            {
                if (line != null)
                {
                    Destroy(line.gameObject);
                }
            }

            _lines.Clear();
        }

        public void CreateLines()
        {
            // Lines are built once; call DestroyLines first to rebuild them, for example after
            // Next changes.
            if (_lines.Count > 0)
            {
                return;
            }

            foreach (NodeView nv in Next)
            {
                Branch aBranch = GetBranch(this, nv);

                GameObject lineObj = SceneFactory.Instantiate("MetaGame/line");

                ScaledLineOr line = lineObj.GetComponent<ScaledLineOr>();

                line.S = RoadsAnchor;
                line.E = nv.RoadsAnchor;
                line.Offset = _treeView.ObjectRadius;

                line.transform.parent = _linesRoot.transform;

                Material bMtl = GetBranchMaterial(aBranch.Data.P1);
                line.SetMaterial(bMtl);

                // Named after the two game objects as "from -> to", e.g. "A -> B".
                string lineName = name + " -> " + nv.name;
                line.name = lineName;


                line.transform.parent = _linesRoot.transform;
                _lines.Add(line);
            }
        }

        // defaults
        private void InitDomes()
        {
            _domeNormal = transform.FindInChildren<MeshRenderer>("normal");
            _domePassive = transform.FindInChildren<MeshRenderer>("disabled");
            _domeActive = transform.FindInChildren<MeshRenderer>("active");

            _currentDefaultDome = _domeNormal;

            // The normal dome is only a placeholder default: SwitchDefaultDome(true) immediately
            // makes the passive dome the default, so every node starts passive.
            SwitchDefaultDome(true);
            UpdateDome(false);
        }

        /// <summary>
        /// Changes which dome shows when the node is not focused and applies it at once, which also
        /// cancels any active highlight.
        /// </summary>
        public void SwitchDefaultDome(bool isPassive)
        {
            if (isPassive == true)
            {
                _currentDefaultDome = _domePassive;
            }
            else
            {
                _currentDefaultDome = _domeNormal;
            }

            UpdateDome(false);
        }

        public void RemoveDome()
        {
            ActivateDome(null);
        }

        private void UpdateDome(bool active)
        {
            if (active)
            {
                // The hover sound plays only when an active dome exists, but the active dome is
                // activated either way.
                if (_domeActive != null)
                {
                    Unity.Components.SoundsManager.Sound.PlayUI(SoundConfig.OrganelleHover);
                }

                ActivateDome(_domeActive);
                return;
            }

            ActivateDome(_currentDefaultDome);
        }

        /// <summary>
        /// Enables the given dome and disables the other two; passing null, as RemoveDome does,
        /// hides all three. All three renderers must exist, since each is dereferenced here.
        /// </summary>
        private void ActivateDome(MeshRenderer dome)
        {
            if (dome != null)
            {
                dome.enabled = true;
            }

            if (dome != _domeActive)
            {
                _domeActive.enabled = false;
            }

            if (dome != _domeNormal)
            {
                _domeNormal.enabled = false;
            }

            if (dome != _domePassive)
            {
                _domePassive.enabled = false;
            }
        }

        private void OnFocusEnter()
        {
            UpdateDome(true);
        }

        private void OnFocusExit()
        {
            UpdateDome(false);
        }
    }
}
