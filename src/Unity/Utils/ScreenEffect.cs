using System.Collections;
using Unity.Components.Logs;
using UnityEngine;

namespace Unity.Utils
{
	/// <summary>
	/// Tints the view of the camera it sits on (View binds one on each eye anchor): a pinned tint
	/// that stays until removed, and flashes that fade out over their time. A new flash replaces
	/// the one still fading.
	/// </summary>
	public class ScreenEffect : MonoBehaviour
	{
		private const float TINT_ALPHA = 0.35f;

		private bool _isFixed;
		private Color _fixedColor;
		private Color _flashColor;
		private float _flash;
		private int _flashId;
		private Material _material;

		public void ShowAndFix(Color color)
		{
			_isFixed = true;
			_fixedColor = color;
		}

		public void RemoveFix()
		{
			_isFixed = false;
		}

		public IEnumerator Play(float seconds, Color color)
		{
			int id = ++_flashId;
			_flashColor = color;
			Log.Debug("screen effect '{0}': flash {1} for {2}s", name, color, seconds);

			for (float time = 0f; time < seconds; time += Time.unscaledDeltaTime)
			{
				if (id != _flashId)
					yield break;

				_flash = 1f - time / seconds;
				yield return null;
			}

			if (id == _flashId)
				_flash = 0f;
		}

		private void OnPostRender()
		{
			if (_isFixed)
				ScreenOverlay.Draw(ref _material, WithAlpha(_fixedColor, TINT_ALPHA));
			if (_flash > 0f)
				ScreenOverlay.Draw(ref _material, WithAlpha(_flashColor, TINT_ALPHA * _flash));
		}

		private static Color WithAlpha(Color color, float alpha)
		{
			return new Color(color.r, color.g, color.b, alpha);
		}
	}
}
