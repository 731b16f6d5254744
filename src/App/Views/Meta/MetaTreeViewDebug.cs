/*
 * Runs the meta tree view alone in the "metagame" scene with fresh model data and a generated
 * tree. Start builds the first step and draws it, and each node the view reports advances the
 * root, adds the next row and redraws.
 */
using App.Controllers;
using App.Controllers.Meta;
using App.Data;
using App.Models;
using Unity.Components.Scene;
using UnityEngine;

namespace App.Views.Meta
{
    public class MetaTreeViewDebug : ActiveComponent
    {
        public Complexity Complexity = Complexity.Extreme;
        private Models.MetaTree _tree;
        private TreeGenerationParams _p;

        [SceneBind(isOptional: true)]
        private MetaTreeView _view;
        [SceneBind(isOptional: true)]
        private MetaDataGenerator _metaGen;
        
        /// <summary>
        /// Removes this component in any other scene, with a case-insensitive name match.
        /// </summary>
        private void Awake()
        {
            if(Application.loadedLevelName.ToLower() != "metagame"){
                Destroy(this);
                return;
            }
        }

        private void Start()
        {
            SceneBindContainer.BindObjects(this);
            StaticData sd = Program.LoadStaticData();
            // Fresh Model and ViewModel, so the view's node map starts empty.
            InitGeneralComponents(new Model(), null, null, new ViewModel(), sd);
            
            _tree = MetaTreeGenerator.Generate();
            ActiveComponent._model.MetaModel.Tree = _tree;
            _p = sd.GetSet(Complexity).TreeParams;
            
            // Debug makes clicks advance the tree without the overtip.
            _view.Debug = true;
            _metaGen.Init(_tree, _p);
            
            UpdateRootAndBuildNextStep(_tree.RootNode);
            _view.Init(_tree);
            _view.Disable();
            _view.Enable();
            _view.Redraw();
            _view.NodeSelected.AddListener(NodeSelected);
        }

        /// <summary>
        /// Prunes nodes unreachable from the new root, appends a row when the size is above zero
        /// and fills its data, then moves the root. AddRow must come first so Rows.Count - 1 is the
        /// new row.
        /// </summary>
        private void UpdateRootAndBuildNextStep(Node root)
        {
            MetaTreeGenerator.ClearUnreachableNodes(_tree, root);
            int size = Logic.GetRowSize(ActiveComponent._model, _tree, _tree.Rows.Count);
            if (size > 0)
            {
                MetaTreeGenerator.AddRow(_tree, size);
                _metaGen.FillMetaData(_tree.Rows.Count - 1);
            }
            MetaTreeGenerator.UpdateRootNode(_tree, root);
            _tree.FireRootUpdated();
        }

        private void NodeSelected(Node selected)
        {
            UpdateRootAndBuildNextStep(selected);
            _view.Redraw();
        }
    }
}
