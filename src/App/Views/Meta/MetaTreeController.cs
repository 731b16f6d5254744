/*
 * Drives the meta tree screen. On enable it takes the pending root candidate, or else the current
 * root, and prunes the tree from it. It adds one row when the row-size logic allows, makes that
 * node the root and shows the view. The root-updated event reaches OnRootUpdated, which charges
 * time for a virus object and clears fog. Choosing a node in the view records it and its matching
 * outgoing edge, starts a flight animation and, one second later, fires the candidate update on
 * the meta model.
 */
using System.Collections;
using App.Controllers;
using App.Controllers.Meta;
using App.Data;
using App.Models;
using Unity.Components;
using UnityEngine;

namespace App.Views.Meta
{
    public class MetaTreeController : ActiveComponent
    {
        private MetaTree _tree;
        private TreeGenerationParams _p;

        [SceneBind(true)] private MetaTreeView _view;
        [SceneBind(true)] private MetaDataGenerator _metaGen;

        protected override void OnInit()
        {
            base.OnInit();
            SceneBindContainer.BindObjects(this);
            _tree = _model.MetaModel.Tree;
            _tree.OnRootUpdated.AddListener(OnRootUpdated);
            _view.Init(_tree);
            _view.NodeSelected.AddListener(NodeSelected);
        }

        private void TryApplyTreeParams(TreeGenerationParams param)
        {
            // Generator parameters are applied only on the first enable, so later enables keep
            // that first set even if ComplexitySet.TreeParams has changed.
            if (_p != null) return;
            _p = param;
            _metaGen.Init(_tree, _p);
        }

        protected override void OnACEnabled()
        {
            TryApplyTreeParams(_model.ComplexitySet.TreeParams);
            // A candidate set by NodeSelected wins; with none, the existing root is reused.
            var root = _model.MetaModel.RootCandidate ?? _tree.RootNode;
            UpdateRootAndBuildNextStep(root);
            _view.Enable();
            _view.Redraw();
        }

        protected override void OnACDisabled()
        {
            _view.Disable();
            base.OnACDisabled();
        }

        private void UpdateRootAndBuildNextStep(Node root)
        {
            // Pruning runs before the row-size query, so the size is computed from the tree as it
            // stands after pruning.
            MetaTreeGenerator.ClearUnreachableNodes(_tree, root);
            var size = Logic.GetRowSize(_model, _tree, _tree.Rows.Count);
            // A size of zero or less adds no row and fills no metadata.
            if (size > 0)
            {
                MetaTreeGenerator.AddRow(_tree, size);
                _metaGen.FillMetaData(_tree.Rows.Count - 1);
            }

            MetaTreeGenerator.UpdateRootNode(_tree, root);

            // The event fires after UpdateRootNode, so listeners such as OnRootUpdated see the new
            // root.
            _tree.FireRootUpdated();
        }

        private void OnRootUpdated()
        {
            var r = _tree.RootNode;
            if (r.MetaObject.WithVirus)
            {
                // The setting is negated before it goes to Withdraw: a value of 5 is passed as -5,
                // with 0 as the first amount.
                var t = -1 * _p.OutrunTimeDecreaseOnVirusObject;
                Logic.Withdraw(_model.Resources, 0, t, "meta object with virus");
            }
            if (r.MetaObject.WithFog)
            {
                // Fog is cleared once the node becomes root, and WasWithFog records that it had
                // been fogged.
                r.MetaObject.WithFog = false;
                r.MetaObject.WasWithFog = true;
            }
        }

        private void NodeSelected(Node selected)
        {
            // Resetting first leaves BranchToCandidate null when the chosen node is not a direct
            // successor of the root.
            _model.MetaModel.BranchToCandidate = null;
            foreach (var n in _tree.RootNode.Next)
            {
                if (ReferenceEquals(n.Destination, selected))
                {
                    _model.MetaModel.BranchToCandidate = n;
                    break;
                }
            }
            _model.MetaModel.RootCandidate = selected;
            StartCoroutine(DrawAndFireEvent());
        }

        private IEnumerator DrawAndFireEvent()
        {
            _viewModel.FlightToNewNodeStarted.Invoke();
            _view.PlayStartFlightToNode(_model.MetaModel.RootCandidate, 3f);
            // The flight is given 3 seconds, but the candidate update fires after 1, while the
            // animation is still running.
            yield return new WaitForSeconds(1.0f);
            _model.MetaModel.FireRootCandidateUpdate();
        }
    }
}
