using System.Collections;
using Unity.Components.Logs;
using UnityEngine;

namespace Unity.Utils
{
	/// <summary>
	/// Fades the view of the camera it sits on to black and back; View puts one on each eye
	/// camera. A fade-out goes from clear to black, a fade-in from black to clear, on unscaled
	/// time so it also ends while the game time is stopped. IsFaded is true while fully black.
	/// </summary>
	public class Fade : MonoBehaviour
	{
		private float _value;
		private bool _isPlaying;
		private int _fadeId;
		private Material _material;

		/// <summary>
		/// The fade counts as playing from this call on, so WaitForFade started right after it
		/// waits for it. A new fade takes over from one still running.
		/// </summary>
		public IEnumerator PlayFade(float length, bool fadeIn)
		{
			_fadeId++;
			_isPlaying = true;
			Log.Debug("fade '{0}': {1} in {2}s", name, fadeIn ? "in" : "out", length);
			return DoFade(fadeIn ? 1f : 0f, fadeIn ? 0f : 1f, length, _fadeId);
		}

		public IEnumerator WaitForFade()
		{
			while (_isPlaying)
				yield return null;
		}

		public bool IsFaded()
		{
			return _value >= 1f;
		}

		private IEnumerator DoFade(float from, float to, float length, int id)
		{
			for (float time = 0f; time < length; time += Time.unscaledDeltaTime)
			{
				if (id != _fadeId)
					yield break;

				_value = Mathf.Lerp(from, to, time / length);
				yield return null;
			}

			if (id != _fadeId)
				yield break;

			_value = to;
			_isPlaying = false;
		}

		private void OnPostRender()
		{
			if (_value > 0f)
				ScreenOverlay.Draw(ref _material, new Color(0f, 0f, 0f, _value));
		}
	}

	/// <summary>
	/// Draws a full-screen quad of one color over what a camera has rendered.
	/// </summary>
	internal static class ScreenOverlay
	{
		private const string SHADER = "Hidden/Internal-Colored";

		public static void Draw(ref Material material, Color color)
		{
			if (material == null)
				material = new Material(Shader.Find(SHADER)) { hideFlags = HideFlags.HideAndDontSave };

			material.SetPass(0);
			GL.PushMatrix();
			GL.LoadProjectionMatrix(Matrix4x4.identity);
			GL.modelview = Matrix4x4.identity;
			GL.Begin(GL.QUADS);
			GL.Color(color);
			GL.Vertex3(-1f, -1f, 0f);
			GL.Vertex3(-1f, 1f, 0f);
			GL.Vertex3(1f, 1f, 0f);
			GL.Vertex3(1f, -1f, 0f);
			GL.End();
			GL.PopMatrix();
		}
	}
}
