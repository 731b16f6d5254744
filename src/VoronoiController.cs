/*
 * Draws a procedural background with the renderer's material. It pushes screen size, scaled time,
 * rotation, zoom and a displacement map into the material and renders one triangle with
 * Graphics.DrawMeshNow, once in Update and again in OnRenderObject. Start prepares the material,
 * the triangle and the map. Holding F1 to F6 sets _ShowVoronoi, and Ctrl+G randomizes the
 * parameters of the five layers V0 to V4.
 */
using UnityEngine;

public class VoronoiController : MonoBehaviour 
{
    /// <summary>
    /// None of these three fields is assigned after initialization, so _Zoom stays 2 and _RotX and
    /// _RotY stay 0.
    /// </summary>
    private float zoom = 2.0f;	
    private float rotDeltaX = 0.0f;
    private float rotDeltaY = 0.0f;    
    private Material bgMaterial;
    private Mesh bgMesh;
    /// <summary>
    /// Never assigned; the draws use no mask.
    /// </summary>
    private Texture2D bgMask;
    private Texture2D displMap;
	
	void Start () 
	{
		// Renderer.material returns this renderer's own instance, so the values set below do not
		// alter the shared material asset.
		bgMaterial = GetComponent<Renderer>().material;
		if (bgMaterial == null)
		{
			Debug.LogError("Can't locate background material in /Resources folder");
		}

		if (bgMesh == null)
		{
            bgMesh = new Mesh();
			bgMesh.name = "bg_mesh";
			// The vertices (-1,-1), (3,-1) and (-1,3) form one triangle that contains the whole
			// square from -1 to 1 in x and y. When a shader treats them as clip space, this single
			// triangle covers the screen.
			bgMesh.vertices = new Vector3[] {
				new Vector3(-1, -1, 0.5f),
				new Vector3(3, -1, 0.5f),
				new Vector3(-1, 3, 0.5f),				
			};
			// No UVs or normals are set; the mesh carries positions only.
			bgMesh.SetIndices(new int[]{0, 1, 2}, MeshTopology.Triangles, 0);
		}
		
		if (displMap == null)
		{
		    // Loaded by name from a Resources folder. It stays null if no Texture2D with that name
		    // exists.
		    displMap = Resources.Load("b1_base") as Texture2D;
		}
    }
	
    void Update()
    {
		if (bgMaterial == null)
		{
			return;
		}
		// GetKey is true on every frame while the key is held. In this else-if chain, the
		// lowest-numbered held key wins, and Ctrl+G is checked only when none of F1 to F6 is down.
		if (Input.GetKey (KeyCode.F1)) {
			bgMaterial.SetFloat("_ShowVoronoi", 0.0f);	
        }
		else if (Input.GetKey (KeyCode.F2)) {
			bgMaterial.SetFloat("_ShowVoronoi", 0.15f);	
        }
		else if (Input.GetKey (KeyCode.F3)) {
			bgMaterial.SetFloat("_ShowVoronoi", 0.25f);	
        }
		else if (Input.GetKey (KeyCode.F4)) {
			bgMaterial.SetFloat("_ShowVoronoi", 0.35f);	
        }
		else if (Input.GetKey (KeyCode.F5)) {
			bgMaterial.SetFloat("_ShowVoronoi", 0.45f);	
        }
		else if (Input.GetKey (KeyCode.F6)) {
			bgMaterial.SetFloat("_ShowVoronoi", 0.55f);	
         }
		else if (Input.GetKeyDown (KeyCode.G) && Input.GetKey (KeyCode.LeftControl)) 
		{
			if (bgMaterial != null) 
			{
				 bgMaterial.SetFloat ("_ShowVoronoi", 0.60f);
				 // Float Random.Range includes both ends, so each value lies in the closed range
				 // written beside it.
				 bgMaterial.SetFloat ("_Animate", Random.Range (-2.5f, 2.5f));
				 bgMaterial.SetFloat ("_V0ParallaxStrength", Random.Range (0.0f, 16.0f));
				 bgMaterial.SetFloat ("_V1ParallaxStrength", Random.Range (0.0f, 16.0f));
				 bgMaterial.SetFloat ("_V2ParallaxStrength", Random.Range (0.0f, 16.0f));
				 bgMaterial.SetFloat ("_V3ParallaxStrength", Random.Range (0.0f, 16.0f)); 
				 bgMaterial.SetFloat ("_V4ParallaxStrength", Random.Range (0.0f, 16.0f));            
				 bgMaterial.SetFloat ("_V0Scale", Random.Range (-10.0f, 10.0f));
				 bgMaterial.SetFloat ("_V1Scale", Random.Range (-10.0f, 10.0f)); 
				 bgMaterial.SetFloat ("_V2Scale", Random.Range (-10.0f, 10.0f)); 
				 bgMaterial.SetFloat ("_V3Scale", Random.Range (-10.0f, 10.0f)); 
				 bgMaterial.SetFloat ("_V4Scale", Random.Range (-10.0f, 10.0f));             
				 bgMaterial.SetFloat ("_V0Disp", Random.Range (-5.0f, 5.0f));
				 bgMaterial.SetFloat ("_V1Disp", Random.Range (-5.0f, 5.0f));
				 bgMaterial.SetFloat ("_V2Disp", Random.Range (-5.0f, 5.0f));
				 bgMaterial.SetFloat ("_V3Disp", Random.Range (-5.0f, 5.0f));
				 bgMaterial.SetFloat ("_V4Disp", Random.Range (-5.0f, 5.0f));             
				 bgMaterial.SetFloat ("_V0DispBlur", Random.Range (0.0f, 8.0f));
				 bgMaterial.SetFloat ("_V1DispBlur", Random.Range (0.0f, 8.0f));
				 bgMaterial.SetFloat ("_V2DispBlur", Random.Range (0.0f, 8.0f));
				 bgMaterial.SetFloat ("_V3DispBlur", Random.Range (0.0f, 8.0f));
				 bgMaterial.SetFloat ("_V4DispBlur", Random.Range (0.0f, 8.0f));             
				 bgMaterial.SetColor ("_V0Color", new Color (Random.Range (0.0f, 1.0f), Random.Range (0.0f, 1.0f), Random.Range (0.0f, 1.0f), Random.Range (0.0f, 1.0f)));
				 bgMaterial.SetColor ("_V1Color", new Color (Random.Range (0.0f, 1.0f), Random.Range (0.0f, 1.0f), Random.Range (0.0f, 1.0f), Random.Range (0.0f, 1.0f)));
				 bgMaterial.SetColor ("_V2Color", new Color (Random.Range (0.0f, 1.0f), Random.Range (0.0f, 1.0f), Random.Range (0.0f, 1.0f), Random.Range (0.0f, 1.0f)));
				 bgMaterial.SetColor ("_V3Color", new Color (Random.Range (0.0f, 1.0f), Random.Range (0.0f, 1.0f), Random.Range (0.0f, 1.0f), Random.Range (0.0f, 1.0f)));
				 bgMaterial.SetColor ("_V4Color", new Color (Random.Range (0.0f, 1.0f), Random.Range (0.0f, 1.0f), Random.Range (0.0f, 1.0f), Random.Range (0.0f, 1.0f)));             
				 bgMaterial.SetFloat ("_V0ColorStrength", Random.Range (0.0f, 5.0f));
				 bgMaterial.SetFloat ("_V1ColorStrength", Random.Range (0.0f, 5.0f));
				 bgMaterial.SetFloat ("_V2ColorStrength", Random.Range (0.0f, 5.0f));
				 bgMaterial.SetFloat ("_V3ColorStrength", Random.Range (0.0f, 5.0f));
				 bgMaterial.SetFloat ("_V4ColorStrength", Random.Range (0.0f, 5.0f));             
				 bgMaterial.SetFloat ("_V0Invert", Random.Range (0.0f, 1.0f));
				 bgMaterial.SetFloat ("_V1Invert", Random.Range (0.0f, 1.0f));
				 bgMaterial.SetFloat ("_V2Invert", Random.Range (0.0f, 1.0f));
				 bgMaterial.SetFloat ("_V3Invert", Random.Range (0.0f, 1.0f));
				 bgMaterial.SetFloat ("_V4Invert", Random.Range (0.0f, 1.0f)); 
			}
        }

		if (bgMaterial != null && bgMesh != null)
		{
			bgMaterial.SetTexture("_DisplMap", displMap);
			bgMaterial.SetFloat("_Width", Screen.width);
			bgMaterial.SetFloat("_Height", Screen.height);
			// Time is scaled by 0.01, so 100 seconds of play gives 1.0.
			bgMaterial.SetFloat("_AbsTime", Time.time * 0.01f);
			bgMaterial.SetFloat("_RotX", rotDeltaX * -0.1f);
			bgMaterial.SetFloat("_RotY", rotDeltaY * 0.1f);
			bgMaterial.SetFloat("_Zoom", zoom);
			// SetPass(0) binds the material's first pass for the immediate DrawMeshNow call that
			// follows.
			bgMaterial.SetPass(0);
			Graphics.DrawMeshNow(bgMesh, Matrix4x4.identity);              
		}
    }

    public void OnRenderObject()
    {
       	if (bgMaterial != null && bgMesh != null)
        {
			bgMaterial.SetTexture("_DisplMap", displMap);
			bgMaterial.SetFloat("_Width", Screen.width);
			bgMaterial.SetFloat("_Height", Screen.height);
			bgMaterial.SetFloat("_AbsTime", Time.time * 0.01f);
			bgMaterial.SetFloat("_RotX", rotDeltaX * -0.1f);
			bgMaterial.SetFloat("_RotY", rotDeltaY * 0.1f);
			bgMaterial.SetFloat("_Zoom", zoom);
			bgMaterial.SetPass(0);
			Graphics.DrawMeshNow(bgMesh, Matrix4x4.identity);              
		}
    }

	void OnDestroy()
	{
		Destroy(bgMesh);
	}
}
