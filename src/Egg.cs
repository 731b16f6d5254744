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
            var parentRending = transform.parent.GetComponent<MeshRenderer>();
            if (parentRending != null)
            {
                // Resources.Load finds the texture only under a Resources folder, at the path
                // Egg/egg.
                var text = Resources.Load("Egg/egg") as Texture2D;
                if (text != null && parentRending.material != null)
                {
                    parentRending.material.mainTexture = text;
                }                
            }
        }        
        Destroy(gameObject);
    }
}
