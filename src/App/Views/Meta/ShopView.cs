/*
 * Shows a shop window with two item slots. Each ShopItemView binds its text, icon and button
 * children, draws an item's name, descriptions and price, and enables its buy button only when
 * Logic.IsPurchasePossible accepts the item; activating it raises Selected. ShopView binds both
 * slots, records their starting positions, copies the selected item into _viewModel.ShopItem, and
 * holds Locked while enabled. It refuses to close while IsShopCloseable is false, and
 * OnItemWasBought sets that flag, so a purchase is what allows closing.
 */
using System.Collections.Generic;
using App.Controllers;
using App.Data;
using App.Models;
using Unity.Components.Events;
using UnityEngine;

namespace App.Views.Meta
{
    public class ShopItemView : BasicView
    {
        public Item Item
        {
            get { return _item; }
        }

        public RectTransform RectTransform
        {
            get { return _rectTransform; }
        }

        public WeakEvent<ShopItemView> Selected = new WeakEvent<ShopItemView>();

        [SceneBind("Name")] private UnityEngine.UI.Text Name;

        [SceneBind("DescGame")] private UnityEngine.UI.Text DescGame;

        [SceneBind("DescFiction")] private UnityEngine.UI.Text DescFiction;

        [SceneBind("PriceCounter")] private UnityEngine.UI.Text PriceCounter;

        [SceneBind("PriceIcon1")] private UnityEngine.UI.Image PriceIcon1Points;
        [SceneBind("PriceIcon2")] private UnityEngine.UI.Image PriceIcon2Time;

        [SceneBind("BuyButtonSelect", true)] private TargetedUI Button;

        private RectTransform _rectTransform;
        private Item _item;

        public void Init()
        {
            // Children are bound before base.Init and before the button listener is added.
            SceneBindContainer.BindObjects(this, transform);
            base.Init();
            Button.OnActivated.AddListener(OnActivated);
            // RectTransform stays null until Init has run.
            _rectTransform = GetComponent<RectTransform>();
        }

        private void OnActivated(TargetedUI sender)
        {
            Selected.Invoke(this);
        }

        public void UpdateDataAndRedraw(Item data)
        {
            _item = data;
            Redraw();
        }

        public void Reset()
        {
            UpdateDataAndRedraw(null);
        }

        private void Redraw()
        {
            // An empty slot shows placeholder texts, the points icon and a disabled button.
            if (_item == null)
            {
                Name.text = "Name";
                DescGame.text = "DescriptionGame";
                DescFiction.text = "DescriptionFiction";
                PriceCounter.text = "-0";
                PriceIcon1Points.enabled = true;
                PriceIcon2Time.enabled = false;
                Button.DisableUI();
            }
            else
            {
                Name.text = _item.Data.Name;
                DescGame.text = Logic.GetFormattedDescriptionGame(_item.Data, _model);
                DescFiction.text = _item.Data.DescriptionFiction;
                // Time cost wins whenever it is positive: TimeCost 5 shows "5" with the time icon,
                // while TimeCost 0 and PointsCost 20 shows "20" with the points icon.
                if (_item.Data.TimeCost > 0)
                {
                    PriceCounter.text = _item.Data.TimeCost.ToString();
                    PriceIcon1Points.enabled = false;
                    PriceIcon2Time.enabled = true;
                }
                else
                {
                    PriceCounter.text = _item.Data.PointsCost.ToString();
                    PriceIcon1Points.enabled = true;
                    PriceIcon2Time.enabled = false;
                }

                if (Logic.IsPurchasePossible(_model.Resources, _item.Data))
                {
                    Button.EnableUI();
                }
                else
                {
                    Button.DisableUI();
                }
            }
        }
    }

    public class ShopView : SingleView
    {
        [SceneBind("Item1", true)] private ShopItemView _item1;

        [SceneBind("Item2", true)] private ShopItemView _item2;

        [SceneBind("Item2/CloseButton", true)] private TargetedUI _closeButton;

        private readonly List<ShopItemView> _views = new List<ShopItemView>();

        private readonly List<Vector2> _positions = new List<Vector2>();

        public override void Init()
        {
            SceneBindContainer.BindObjects(this, transform);
            base.Init();
            _views.Add(_item1);
            _views.Add(_item2);
            foreach (ShopItemView v in _views)
            {
                v.Init();
                v.Selected.AddListener(Selected);
                // Positions are stored in slot order, so _positions[i] is slot i's layout position
                // for UpdateData.
                _positions.Add(v.RectTransform.anchoredPosition);
            }

            _closeButton.OnActivated.AddListener(Close);
        }

        protected override void OnACDisabled()
        {
            // The lock is released only if this view still holds it, so another view's lock
            // survives.
            if (Locked == this)
            {
                Locked = null;
            }

            _viewModel.ShopViewSwitched.Invoke(false);
            base.OnACDisabled();
        }

        protected override void OnACEnabled()
        {
            Locked = this;
            // This class sets close button visibility only here, so a change to IsShopCloseable
            // shows on the button at the next enable.
            SetActive(_closeButton.gameObject, _viewModel.IsShopCloseable);
            Unity.Components.SoundsManager.Sound.PlayUI(SoundConfig.ShopWindowOpen);
            _viewModel.ShopViewSwitched.Invoke(true);
            base.OnACEnabled();
        }

        /// <summary>
        /// The close button toggles through Switch, so the IsShopCloseable rule applies to it too.
        /// </summary>
        private void Close(TargetedUI s)
        {
            Switch();
        }

        public override void Switch()
        {
            // Opening is always allowed; only closing is blocked until IsShopCloseable is true.
            if (IsEnabled && _viewModel.IsShopCloseable == false)
            {
                return;
            }

            base.Switch();
        }

        /// <summary>
        /// Selecting a slot only records its item on the view model.
        /// </summary>
        private void Selected(ShopItemView sender)
        {
            _viewModel.ShopItem = sender.Item;
        }

        public void UpdateData()
        {
            // Resetting first returns both slots to placeholders before the new data arrives.
            ResetViews();

            List<Item> items = _model.MetaModel.AvailableItems;

            // With more than one item, slot i shows item i at its saved position. With one item,
            // the first slot is hidden and the second is centred horizontally at x 0 while keeping
            // its saved height.
            if (items.Count > 1)
            {
                for (var i = 0; i < items.Count; i++)
                {
                    Item aItem = items[i];
                    ShopItemView view = _views[i];
                    view.RectTransform.anchoredPosition = _positions[i];
                    view.UpdateDataAndRedraw(aItem);
                    view.Enable();
                }
            }
            else
            {
                _views[0].Disable();
                _views[1].RectTransform.anchoredPosition = new Vector2(0f, _positions[1].y);
                _views[1].UpdateDataAndRedraw(items[0]);
                _views[1].Enable();
            }
        }

        private void ResetViews()
        {
            foreach (ShopItemView v in _views)
            {
                v.Reset();
            }
        }

        public void OnItemWasBought()
        {
            Unity.Components.SoundsManager.Sound.PlayUI(SoundConfig.Purchase);
            // From now on, Switch may close the shop.
            _viewModel.IsShopCloseable = true;
        }
    }
}
