/*
 * Draws a progress strip: markers spread between Point0 and Point1, a current marker that slides
 * along them, a "current/total" label, and virus images that gather around markers already passed.
 * UpdateData must come before Redraw. Its first call builds the markers once, and later calls only
 * store the index to draw. Redraw is a coroutine that recolours the markers, starts the slide,
 * spawns VirusesPerStep viruses over the newly passed markers, fades them in one at a time and
 * then pauses. While enabled, the view holds Locked and clears it on disable only if it still
 * holds it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Unity.Components;

namespace App.Views.Meta
{
	public class MetaStatusView : SingleView
	{
		public int VirusesPerStep = 10;
		public float VirusAppearTime = 0.5f;
		public float PlayerMoveTime = 1f;
		public float AfterAnimationPauseTime = 2f;
		private List<Image> _viruses = new List<Image>();

		[SceneBind("Status")]
		Text _statusText;

		[SceneBind("Point0")]
		RectTransform _p0;

		[SceneBind("Point1")]
		RectTransform _p1;

		[SceneBind("Owned/OwnedItem")]
		Image _ownedItem;

		[SceneBind("CurrentItem")]
		Image _currentItem;

		[SceneBind("Pendings/PendingItem")]
		Image _pendingItem;

		[SceneBind("Viruses/Virus")]
		Image _virus;

		private Image[] _images;
		private int _currentIndex;

		private int _indexToDraw;

		protected override void OnInit()
		{
			base.OnInit();
			SceneBindContainer.BindObjects(this, transform);
			SetActive(_pendingItem.gameObject, false);
			SetActive(_ownedItem.gameObject, false);
			SetActive(_virus.gameObject, false);
		}

		protected override void OnACEnabled()
		{
			Locked = this;
			base.OnACEnabled();
		}

		protected override void OnACDisabled()
		{
			if (Locked == this)
			{
				Locked = null;
			}
			base.OnACDisabled();
		}

		private void TrySetData(int total)
		{
			// Markers are built only once; a different total on later calls is ignored.
			if (_images != null)
			{
				return;
			}
			// The current marker fills one slot, so total 5 gives 4 cloned markers and the label
			// "1/5".
			_images = new Image[total - 1];
			for (int i = 0; i < _images.Length; i++)
			{
				var itemCopy = UnityUtils.CloneUIElement(_pendingItem.gameObject).GetComponent<Image>();
				itemCopy.rectTransform.anchoredPosition3D = GetA3DPosition(i);
				SetActive(itemCopy.gameObject, true);
				_images[i] = itemCopy;
			}
			UpdateText(0, _images.Length);
			_currentItem.rectTransform.anchoredPosition3D = GetA3DPosition(0);
		}

		private void UpdateText(int i, int t)
		{
			// Both numbers are shown one-based; for example i 2 and t 4 read "3/5".
			_statusText.text = $"{i + 1}/{t + 1}";
		}

		public void UpdateData(int currentIndex, int total)
		{
			TrySetData(total);
			_indexToDraw = currentIndex;
		}

		public IEnumerator Redraw()
		{
			yield return StartCoroutine(RedrawInner(_indexToDraw));
		}

		IEnumerator RedrawInner(int currentIndex)
		{
			var old = _currentIndex;
			_currentIndex = currentIndex;

			// The index is clamped to the last marker, so an index past the end lands on it.
			_currentIndex = Mathf.Clamp(_currentIndex, 0, _images.Length - 1);
			for (int i = 0; i < _images.Length; i++)
			{
				// Markers before the current index show the owned sprite, and the rest show the
				// pending sprite.
				if (i < _currentIndex)
				{
					_images[i].sprite = _ownedItem.sprite;
				}
				else
				{
					_images[i].sprite = _pendingItem.sprite;
				}
				_images[i].enabled = true;
			}

			var a3DPosition = GetA3DPosition(_currentIndex);

			// The slide is started but not awaited, so it runs alongside the virus animation and
			// updates the label when it arrives.
			StartCoroutine(MoveCurrentItem(a3DPosition));

			Unity.Components.SoundsManager.Sound.PlayUI(SoundConfig.StatusProgress);

			if (_currentIndex > old)
			{
				// Integer division: 10 viruses over 3 new steps gives 3 per marker (9 in all), and
				// more than 10 steps gives none.
				var perItem = VirusesPerStep / (_currentIndex - old);
				for (int i = old; i < _currentIndex; i++)
				{
					var center = _images[i].rectTransform.anchoredPosition;
					var size = _images[i].rectTransform.rect.width * _images[i].rectTransform.localScale.x;
					for (int j = 0; j < perItem; j++)
					{
						var itemCopy = UnityUtils.CloneUIElement(_virus.gameObject).GetComponent<Image>();
						var dir = Random.onUnitSphere;
						// Each virus sits in a random direction at 0.5 to 1 times the marker's
						// scaled width from the marker's centre.
						var pos = center + size * (0.5f + 0.5f * Random.value) * new Vector2(dir.x, dir.y).normalized;
						itemCopy.rectTransform.anchoredPosition = pos;
						itemCopy.enabled = false;
						SetActive(itemCopy.gameObject, true);
						_viruses.Add(itemCopy);
					}
				}
			}

			// Sorting by x makes the new viruses appear from left to right; those already shown
			// stay enabled and are skipped.
			_viruses.Sort((a, b) => a.rectTransform.anchoredPosition.x > b.rectTransform.anchoredPosition.x ? 1 : -1 );

			foreach (var virus in _viruses)
			{
				if (!virus.enabled)
				{
					yield return StartCoroutine(AppearImage(virus, Random.Range(0.5f, 1f)));
				}
			}
			yield return new WaitForSeconds(AfterAnimationPauseTime);

		}

		IEnumerator AppearImage(Image image, float targetAlpha)
		{
			var color = Color.white;
			color.a = 0;
			image.color = color;
			image.enabled = true;
			// MoveTowards reaches targetAlpha exactly, which ends the loop, and a rate of
			// targetAlpha/VirusAppearTime per second makes each fade last VirusAppearTime.
			while (image.color.a != targetAlpha)
			{
				color.a = Mathf.MoveTowards(color.a, targetAlpha, Time.smoothDeltaTime * targetAlpha / VirusAppearTime);
				image.color = color;
				yield return new WaitForEndOfFrame();
			}
		}

		IEnumerator MoveCurrentItem(Vector3 target)
		{
			var current = _currentItem.rectTransform.anchoredPosition3D;
			var dist = Vector3.Distance(target, current);
			while (target != current)
			{
				// The speed is scaled by the starting distance, so every slide takes about
				// PlayerMoveTime whatever the gap.
				current = Vector3.MoveTowards(current, target, Time.smoothDeltaTime * dist / PlayerMoveTime);
				_currentItem.rectTransform.anchoredPosition3D = current;
				yield return new WaitForEndOfFrame();
			}
			UpdateText(_currentIndex, _images.Length);
		}

		private Vector3 GetA3DPosition(int index)
		{
			// Slots are spread as index/(markers-1). At 3 gaps or fewer, two extra slots and a
			// shift by one keep markers off the ends: 4 markers give t 0.2 at index 0, while 6
			// markers give t 0.
			var size = _images.Length - 1;
			var newIndex = index;
			if (size <= 3)
			{
				size += 2;
				newIndex++;
			}
			var t = (float)Mathf.Clamp(newIndex, 0, size) / size;
			return _p0.anchoredPosition3D + (_p1.anchoredPosition3D - _p0.anchoredPosition3D) * t;
		}
	}
}
