using UnityEngine;
using System.Linq;
using Unity.Components.Scene;

/// <summary>
/// Пасхалочное яйцо. Как только обнаруживается (аим) объект с этим скриптом - он сразу же меняет текстуру.
/// Наши дизайнеры так хотят
/// </summary>
public class Egg : MonoBehaviour
{
	private void Start()
	{
		var at = this.gameObject.GetOrCreate<AimTrigger>();
		// Aiming at the object runs the same handler as a click; the event argument is ignored.
		at.OnEnter.AddListener((s) => this.OnMouseDown());
	}

	private void OnMouseDown()
	{
		// The texture swaps only when this is the last Egg left, but every Egg destroys itself
		// either way.
		if (FindObjectsOfType<Egg>().Count() == 1) 
		if (transform.parent != null)
        {
            var parentRenderer = transform.parent.GetComponent<MeshRenderer>();
            if (parentRenderer != null)
            {
                // Resources.Load finds the texture only under a Resources folder, at the path
                // Egg/egg.
                var texture = Resources.Load("Egg/egg") as Texture2D;
                if (texture != null && parentRenderer.material != null)
                {
                    parentRenderer.material.mainTexture = texture;
                }                
            }
        }        
        Destroy(gameObject);
    }
}
