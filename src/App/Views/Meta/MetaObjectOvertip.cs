/*
 * Runs a floating info panel for a selected meta-tree node, placed on a sphere canvas around the
 * main camera, with name, description, virus marker and a rotating list of item descriptions.
 * UpdateData fills the item list from the node and calls Redraw, which also runs when the view
 * model asks for it. Reset is UpdateData(null) and blanks everything. While enabled, Update calls
 * Switch when the screen-centre aim leaves the current background, as OnClickInput does for a
 * mouse press, and every ItemTimeLength seconds it starts SwitchItem, which cross-fades between
 * two item text fields. Init must run before any of this.
 */
using Localization;
using Unity.Components;
using Unity.Components.Events;
using Unity.Components.Scene;
using Unity.Components.UI;

namespace App.Views.Meta
{
	using App.Controllers;
	using App.Models;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using Data;

	public class MetaObjectOvertip : SingleView
	{
		public WeakEvent<MetaObjectOvertip> Selected = new WeakEvent<MetaObjectOvertip>();
		public WeakEvent Hidden = new WeakEvent();
		/// <summary>
		/// Formatted item descriptions for the current node; it is empty when there is no node or
		/// the node is fogged.
		/// </summary>
		private List<string> _itemsToShow = new List<string>();
		/// <summary>
		/// Seconds between starts of SwitchItem. Because the fade takes ItemFadeLength, the
		/// defaults of 3 and 1 leave each item fully shown for about 2 seconds.
		/// </summary>
		public float ItemTimeLength = 3;
		public float ItemFadeLength = 1;

		[SceneBind("Name")]
		Text _name;

		[SceneBind("Virus")]
		Text _virusText;

		[SceneBind("Desc")]
		Text _desc;

		[SceneBind("ItemLabel")]
		Text _itemLabel;

		[SceneBind("ItemDesc1")]
		Text _itemDesc1;

		[SceneBind("ItemDesc2")]
		Text _itemDesc2;

		[SceneBind("GoButtonSelect", weak: true)]
		TargetedUI _button;

		[SceneBind("Back", weak: true)]
		RectTransform _back;

		[SceneBind("BackSmall", weak: true)]
		RectTransform _backSmall;

		[SceneBind(weak: true)]
		SphereCanvas _sphereCanvas;

		private int _itemIndex;
		private float _lastItemSwitchTime;
		/// <summary>
		/// Field that holds the visible item; SwitchItem swaps the two fields each time so one
		/// fades in while the other fades out.
		/// </summary>
		private Text _activeItemText;
		/// <summary>
		/// The scene's label text is captured once, so the " n/total" suffix is appended afresh on
		/// each switch instead of piling up.
		/// </summary>
		private string _itemLabelBaseText;
		/// <summary>
		/// Background whose screen rectangle counts as inside the panel for the click and aim
		/// tests; Redraw sets it to _back or _backSmall.
		/// </summary>
		private RectTransform _currentBack;
		private Node _node;
		private bool _isHidden;

		public Node Node
		{
			get
			{
				return _node;
			}
		}

		public void Init()
		{
			base.Init();
			SceneBindContainer.BindObjects(this, transform);
			_sphereCanvas.Center = Camera.main.transform;
			_sphereCanvas.FlatCanvas = Scene.FindByName("HelmetUI").transform;
			_itemLabelBaseText = _itemLabel.text;
			_button.OnActivated.AddListener(OnActivated);
			ActiveComponent._viewModel.RedrawMetaObjectRequest.AddListener(Redraw);
			ActiveComponent._viewModel.ClickInput.AddListener(OnClickInput);
		}

		private void OnClickInput(Vector2 mousePos)
		{
			if (IsEnabled && Input.GetMouseButtonDown(0))
			{
				// The press is tested against the active background in main-camera screen space.
				if (!RectTransformUtility.RectangleContainsScreenPoint(_currentBack, mousePos, Camera.main))
				{
					Switch();
				}
			}
		}

		private void Update()
		{
			// The ray through the centre of the XR eye texture is only drawn with Debug.DrawRay;
			// the same centre point below stands for where the player aims.
			var terminalRay = RectTransformUtility.ScreenPointToRay(
				Camera.main,
				new Vector2(
					UnityEngine.XR.XRSettings.eyeTextureWidth / 2,
					UnityEngine.XR.XRSettings.eyeTextureHeight / 2));
			Debug.DrawRay(terminalRay.origin, terminalRay.direction, Color.blue);
			if (IsEnabled)
			{
				var screenPoint = new Vector2(
					UnityEngine.XR.XRSettings.eyeTextureWidth / 2,
					UnityEngine.XR.XRSettings.eyeTextureHeight / 2);
				// When an aim is presented and the centre point leaves the background, Switch is
				// called and item cycling is skipped for this frame.
				if (ActiveComponent._viewModel.IsAimPresented && !RectTransformUtility.RectangleContainsScreenPoint(_currentBack, screenPoint, Camera.main))
				{
					Switch();
					return;
				}

				// Redraw zeroes _lastItemSwitchTime, so after new data the first switch starts on
				// the next Update once more than ItemTimeLength seconds of game time have passed.
				if (Time.time > _lastItemSwitchTime + ItemTimeLength)
				{
					_lastItemSwitchTime = Time.time;
					StartCoroutine(SwitchItem());
				}
			}
		}

		IEnumerator SwitchItem()
		{
			// With no items, a fogged node shows "ItemsUnknown" and any other node shows
			// "NoItemsAvailable", faded in on the first field with no rotation.
			if (_itemsToShow.Count == 0)
			{
				if (_isHidden)
				{
					_itemDesc1.text = TextResources.GetString("ItemsUnknown");
				}
				else
				{
					_itemDesc1.text = TextResources.GetString("NoItemsAvailable");

				}
				_itemDesc2.text = string.Empty;
				_itemDesc1.CrossFadeColor(Color.white, ItemFadeLength, false, true);
				yield break;
			}
			Text text;
			Text outText;
			if (_activeItemText == _itemDesc1)
			{
				outText = _itemDesc1;
				text = _itemDesc2;
			}
			else
			{
				outText = _itemDesc2;
				text = _itemDesc1;
			}
			_activeItemText = text;

			var color = Color.white;
			color.a = 0;
			text.text = _itemsToShow[_itemIndex];
			// For example, index 1 of 3 items appends " 2/3".
			_itemLabel.text = _itemLabelBaseText + $" {_itemIndex + 1}/{_itemsToShow.Count}";
			text.CrossFadeColor(Color.white, ItemFadeLength, false, true);
			outText.CrossFadeColor(color, ItemFadeLength, false, true);

			// The outgoing field is cleared and the index advanced only after the fade ends, and
			// the modulo wraps index 2 of 3 back to 0.
			yield return new WaitForSeconds(ItemFadeLength);

			outText.text = string.Empty;

			_itemIndex++;
			_itemIndex %= _itemsToShow.Count;
		}

		protected override void OnACEnabled()
		{
			// Reports the node's meta object type, or None when no node is set.
			ActiveComponent._viewModel.OvertipSwitched.Invoke(_node != null ? _node.MetaObject.Data.Type : MetaObjectType.None, true);
			Unity.Components.SoundsManager.Sound.PlayUI(SoundConfig.TooltipWindowOpen);
			base.OnACEnabled();
		}

		protected override void OnACDisabled()
		{
			ActiveComponent._viewModel.OvertipSwitched.Invoke(_node != null ? _node.MetaObject.Data.Type : MetaObjectType.None, false);
			// Reset blanks the texts through Redraw before Hidden is raised.
			Reset();
			Hidden.Invoke();
		}

		private void OnActivated(TargetedUI sender)
		{
			Unity.Components.SoundsManager.Sound.PlayUI(SoundConfig.Click);
			Selected.Invoke(this);
		}

		public void UpdateData(NodeView data)
		{
			// The list is cleared before the null check, so a null argument also leaves no items.
			_itemsToShow.Clear();
			if (data != null)
			{
				_sphereCanvas.AddOnLookPointAndFix(data.transform, transform);
				_node = data.Node;
				foreach (var itemData in _node.MetaObject.Data.Items)
				{
					_itemsToShow.Add(Logic.GetFormattedDescriptionGame(itemData, ActiveComponent._model));
				}
			}
			else
			{
				_node = null;
			}
			Redraw();
		}

		public void Reset()
		{
			UpdateData(null);
		}

		private void Redraw()
		{
			// An item switch still fading belongs to the old list, so it is stopped.
			StopAllCoroutines();
			if (_node == null)
			{
				_name.text = string.Empty;
				_desc.text = string.Empty;
				_currentBack = _back;
				_virusText.enabled = false;
				_itemDesc1.text = string.Empty;
				_itemDesc2.text = string.Empty;
				_itemLabel.text = string.Empty;
				_isHidden = false;
				return;
			}
			var obj = _node.MetaObject;
			// A fog-visible node shows the None-type placeholder's name and description and drops
			// its items, so SwitchItem reports them as unknown.
			if (!Logic.IsFogVisible(ActiveComponent._model, _node))
			{
				_name.text = obj.Data.Name;
				_desc.text = obj.Data.Description;
				_virusText.enabled = obj.WithVirus;
				_isHidden = false;
			}
			else
			{
				var obj2 = ActiveComponent._staticData.GetMetaObjectData(MetaObjectType.None);
				if (obj2 != null)
				{
					_name.text = obj2.Name;
					_desc.text = obj2.Description;
					_isHidden = true;
					_itemsToShow.Clear();
				}
				_virusText.enabled = false;

			}
			// Only nodes in NextFromRootNodes get the Go button and the full background; other
			// nodes get the small one. A null model counts as false.
			var show = ActiveComponent._model?.MetaModel.Tree.NextFromRootNodes.Contains(_node) ?? false;

			SetActive(_button.gameObject, show);
			SetActive(_backSmall.gameObject, !show);
			SetActive(_back.gameObject, show);
			if (show)
			{
				_currentBack = _back;

			}
			else
			{
				_currentBack = _backSmall;

			}

			_itemIndex = 0;
			_lastItemSwitchTime = 0;
		}
	}
}
