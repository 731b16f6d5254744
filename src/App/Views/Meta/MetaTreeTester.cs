/*
 * Runs the meta tree on its own. On Start it loads static data into a fresh Model, picks tree
 * parameters by ParamsIndex, builds the first rows, fills metadata and draws the tester view. Play
 * then repeats a step while any node is accessible from the root. The step waits for a click, pans
 * the camera vertically to the clicked node and makes it the root. It then adds a row sized by how
 * close the tree is to MaxRows, fills that row and redraws. MoveCamera and DrawVisual serve both
 * the start-up pan and each loop step.
 */
using System.Collections;
using System.Collections.Generic;
using App.Controllers;
using App.Controllers.Meta;
using App.Data;
using App.Models;
using Unity.Components;
using UnityEngine;
using Log = Unity.Components.Logs.Log;

namespace App.Views.Meta
{
    public class MetaTreeTester : ActiveComponent
    {
        public MetaTree Tree;
        private Node _currentNode;

        public int ParamsIndex;
        public TreeGenerationParams Params;

        [SceneBind(true)] private MetaTreeTesterView _testerView;
        [SceneBind(true)] private MetaDataGenerator _metaGen;

        private void Start()
        {
            // Start calls Init directly, so the tester starts itself without an outside
            // controller.
            Init();
        }

        protected override void OnInit()
        {
            base.OnInit();
            SceneBindContainer.BindObjects(this);
            var sd = Program.LoadStaticData();
            InitGeneralComponents(new Model(), null, null, null, sd);
            _metaGen.Init();
            var param = _staticData.TreeParams[ParamsIndex];
            Params = param;
            Log.Debug("starting with params {0}", param.Name);
            Tree = MetaTreeGenerator.Generate();
            _model.MetaModel.Tree = Tree;
            // Short trees get a single one-node row, and MaxRows is overwritten to 2 on the loaded
            // parameter object, which Params also refers to.
            if (param.MaxRows < 4)
            {
                MetaTreeGenerator.AddRow(Tree, 1);
                param.MaxRows = 2;
            }
            else
            {
                // Integer Random.Range excludes the upper bound, so these rows get 2–3 and 4–5
                // entries.
                MetaTreeGenerator.AddRow(Tree, Random.Range(2, 4));
                MetaTreeGenerator.AddRow(Tree, Random.Range(4, 6));
            }
            MetaTreeGenerator.UpdateRootNode(Tree, Tree.RootNode);
            _metaGen.FillMetaData(Tree, param);
            _currentNode = Tree.RootNode;
            _testerView.Init(Tree);
            // This camera move is not awaited and runs alongside Play.
            StartCoroutine(MoveCamera(false));
            StartCoroutine(Play());
        }

        private IEnumerator Play()
        {
            while (Tree.AccessibleFromRoot.Count > 0)
            {
                yield return StartCoroutine(_testerView.WaitForClick());
                _currentNode = _testerView.ClickedNode;
                yield return StartCoroutine(MoveCamera(false));

                // The root is updated both before and after the new row is added and filled, so
                // the second call sees the filled row.
                MetaTreeGenerator.UpdateRootNode(Tree, _currentNode);
                // With MaxRows 6, rows of 3–5 nodes are added while there are fewer than 5 rows, a
                // single node at exactly 5, and none from 6 on; FillMetaData still runs on the
                // last row every step.
                if (Tree.Rows.Count < Params.MaxRows - 1)
                {
                    MetaTreeGenerator.AddRow(Tree, Random.Range(3, 6));
                }
                else if (Tree.Rows.Count == Params.MaxRows - 1)
                {
                    MetaTreeGenerator.AddRow(Tree, 1);
                }

                _metaGen.FillMetaData(Tree.Rows.Count - 1);
                MetaTreeGenerator.UpdateRootNode(Tree, _currentNode);
                _testerView.Redraw();
            }
            Log.Debug("game over");
        }

        private IEnumerator MoveCamera(bool jump)
        {
            // Only the clicked node's height is used; the camera keeps its own x and z.
            var clickedPosition = _testerView.ClickedTransform.position;
            var cameraTransform = Camera.main.transform;
            var cameraPosition = cameraTransform.position;
            yield return StartCoroutine(DrawVisual(jump, cameraTransform, new Vector3(cameraPosition.x, clickedPosition.y, cameraPosition.z)));
        }

        private IEnumerator DrawVisual(bool jump, Transform o, Vector3 target)
        {
            // The distance is measured once, so the speed stays fixed at delta/T per second and
            // the move takes about 0.5 s: 4 units move at 8 units per second.
            var delta = Vector3.Distance(o.position, target);
            if (delta > 1e-05f)
            {
                // In jump mode the camera is placed at the target at once; a distance under 1e-05
                // skips the move.
                if (jump)
                {
                    o.position = target;
                }
                else
                {
                    while (Vector3.Distance(o.position, target) > 1e-05f)
                    {
                        const float T = 0.5f;
                        o.position = Vector3.MoveTowards(o.position, target, delta/T*Time.deltaTime);
                        yield return new WaitForEndOfFrame();
                    }
                }
            }
            yield return null;
        }
    }
}
