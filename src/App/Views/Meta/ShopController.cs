/*
 * Runs the meta-screen shop: an open button, a shop panel and the items on offer. Each root update
 * rebuilds AvailableItems, refreshes the panel and opens or closes the shop logic. In the tutorial
 * the offer is one fixed item; otherwise it is random entries from the root object's item list. A
 * successful purchase closes the shop until the next root update, then adds and applies the item
 * and raises ItemAddedEvent. _shopLogicIsClosed decides whether the button, a newly drawn root or
 * enabling the component may show the shop.
 */
using System.Collections.Generic;
using App.Controllers;
using App.Data;
using App.Models;
using Localization;
using Unity.Components;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Log = Unity.Components.Logs.Log;

namespace App.Views.Meta
{
    public class ShopController : ActiveComponent
    {
        [SceneBind("BottomButton", true)] private Transform _buttonObject;
        [SceneBind("BottomButton/Button", true)] private TargetedUI _openShopButton;
        [SceneBind("BottomButton/Button")] private Collider _buttonCollider;
        [SceneBind("BottomButton/Button/Name")] private Text _name;
        [SceneBind("ShopScreen", true)] private ShopView _shopView;
        /// <summary>
        /// Set by a purchase or when the shop is hidden; only OpenShopLogic, called from
        /// OnRootUpdated, clears it.
        /// </summary>
        private bool _shopLogicIsClosed;


        protected override void OnInit()
        {
            base.OnInit();
            SceneBindContainer.BindObjects(this);
            _shopView.Init();
            _shopView.Disable();
            _openShopButton.OnActivated.AddListener(OnOpenShopClick);
            _viewModel.ShopItemSelected.AddListener(OnItemSelected);
            _model.MetaModel.Tree.OnRootUpdated.AddListener(OnRootUpdated);
            _viewModel.NewRootDrawed.AddListener(OnNewRootDrawed);
            _viewModel.OvertipSwitched.AddListener(OnOvertipSwitched);
        }

        private void OnOvertipSwitched(MetaObjectType type, bool enabled)
        {
            // The button cannot be hit while an overtip is shown and becomes hittable again when
            // it is switched off.
            _buttonCollider.enabled = !enabled;
        }

        private void OnItemSelected(Item item)
        {
            var name = string.Format("shop item '{0}' ({1})", item.Data.Name, item.Data.Type.ToString());
            if (Logic.Purchase(_model.Resources, item.Data, name))
            {
                _shopView.OnItemWasBought();
                // The shop closes right after the purchase succeeds and before the item is added
                // or applied.
                CloseShopLogic();
                Logic.AddItem(_model, item);
                Log.Debug("{0} was bought", name);
                Logic.ApplyItem(_model, _viewModel, item, _staticData);
                _model.ItemAddedEvent.Invoke(item);
            }
            else
            {
                Log.Debug("unable to buy {0}", name);
            }
        }

        private void OnNewRootDrawed()
        {
            if (!_shopLogicIsClosed)
                _shopView.Enable();
        }

        private void OnOpenShopClick(TargetedUI s)
        {
            if (!_shopLogicIsClosed)
                _shopView.Switch();
        }

        private void CloseShopLogic()
        {
            _shopLogicIsClosed = true;
            _shopView.Disable();
            _openShopButton.DisableUI();
        }

        private void OpenShopLogic()
        {
            _shopLogicIsClosed = false;
            _openShopButton.EnableUI();
        }

        private void OnRootUpdated()
        {
            var currentNode = _model.MetaModel.Tree.RootNode;
            var mo = currentNode.MetaObject;
            // The label shows the root object's type, or the literal text "null" when there is
            // none.
            _name.text = mo == null ? "null" : mo.Data.Type.ToString();
            // The list is cleared on every root update so offers from earlier roots do not pile
            // up.
            _model.MetaModel.AvailableItems.Clear();
            if (Logic.IsTutorial(_model))
            {
                var item1 = _staticData.GetItemData(ItemType.IncreaseAverageSpeed);
                var i = new Item();
                i.Data = item1;
                _model.MetaModel.AvailableItems.Add(i);
            }
            else
            {
                var availableItems = mo.Data.Items;
                // At most two items are offered; a one-entry list gives one.
                int itemCount = Mathf.Min(2, availableItems.Count);
                var itemKeys = new List<int>();
                while (itemKeys.Count < itemCount)
                {
                    // Random indices in [0, Count) are passed to TryAdd until itemKeys holds
                    // itemCount entries.
                    itemKeys.TryAdd(Random.Range(0, availableItems.Count));
                }
                // Sorting keeps offers in data order: keys 3 and 1 become 1, 3.
                itemKeys.Sort((x, y) => x - y);

                foreach (var key in itemKeys)
                {
                    var item = availableItems[key];
                    var i = new Item();
                    i.Data = item;
                    _model.MetaModel.AvailableItems.Add(i);
                }
            }

            _shopView.UpdateData();

            if (!Logic.IsShopHidden(_model))
                OpenShopLogic();
            else
                CloseShopLogic();

            // A shop that may not be closed loses its button even if OpenShopLogic just enabled
            // it.
            if (!_viewModel.IsShopCloseable)
                _openShopButton.DisableUI();
        }

        protected override void OnACEnabled()
        {
            // The button returns only if the shop logic is open; disabling always hides the button
            // and the panel.
            if (!_shopLogicIsClosed)
                BasicView.SetActive(_buttonObject, true);
        }

        protected override void OnACDisabled()
        {
            BasicView.SetActive(_buttonObject, false);
            _shopView.Disable();
        }
    }
}
