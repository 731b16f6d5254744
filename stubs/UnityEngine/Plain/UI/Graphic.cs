// Engine stand-in: UI graphics (plain: values kept, nothing drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>A UI graphic that keeps its colour; fades reach their end at once.</summary>
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;

		public RectTransform rectTransform => transform as RectTransform;

		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			color = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, color.a);
		}

		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			var c = color;
			color = new Color(c.r, c.g, c.b, alpha);
		}
	}

	public class Text : Graphic
	{
		public virtual string text { get; set; } = "";
	}

	public class Image : Graphic
	{
		private float _fillAmount = 1f;

		public Sprite sprite { get; set; }

		public float fillAmount
		{
			get => _fillAmount;
			set => _fillAmount = Mathf.Clamp01(value);
		}
	}
}
