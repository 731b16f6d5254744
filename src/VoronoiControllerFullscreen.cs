/*
 * Draws a full-screen procedural background with a material loaded from Resources, using one
 * oversized triangle. Start loads the material and displacement texture and builds the triangle
 * mesh. OnRenderObject pushes screen size, scaled time, rotation, zoom and the texture into the
 * material, then draws the mesh with an identity matrix. Update lets F1 to F6 choose fixed
 * _ShowVoronoi levels, and Alt+G randomizes the material's per-layer parameters. Each step checks
 * the material for null, so a missing resource only logs an error.
 */
using UnityEngine;
 
public class VoronoiControllerFullscreen : MonoBehaviour
{
    void Start()
    {
        // The as cast yields null when the resource is missing or is not a Material; Start then
        // goes on and the null checks below skip the drawing.
        bgMaterial = Resources.Load("PureVoronoi", typeof(Material)) as Material;
        if (bgMaterial == null)
            Debug.LogError("Can't locate background material in /Resources folder");
 
        if (bgMesh == null)
        {
            bgMesh = new Mesh();
            bgMesh.name = "bg_mesh";
 
            // The triangle (-1,-1), (3,-1), (-1,3) covers the whole square from -1 to 1 in x and
            // y; its long edge x+y=2 passes through the corner (1,1).
            bgMesh.vertices = new Vector3[]
            {
                new Vector3(-1.0f, -1.0f, 0.5f),
                new Vector3( 3.0f,  -1.0f, 0.5f),
                new Vector3(-1.0f,  3.0f, 0.5f)
            };
 
            bgMesh.SetIndices(new int[] { 0, 1, 2 },MeshTopology.Triangles, 0);
        }
 
        if (displMap == null)
        {
            displMap = Resources.Load("b1_base") as Texture2D;
        }
    } 
 
    void Update()
    {
        if (bgMaterial == null)
            return;
        // The else-if chain applies only the first held key in the order F1 to F6. These keys are
        // read as held, so they apply every frame, while the Alt+G branch uses GetKeyDown and runs
        // once per press, and only when no function key is held.
        if (Input.GetKey(KeyCode.F1))
        {
            bgMaterial.SetFloat("_ShowVoronoi", 0.0f);
        }
        else if (Input.GetKey(KeyCode.F2))
        {
            bgMaterial.SetFloat("_ShowVoronoi", 0.15f);
        }
        else if (Input.GetKey(KeyCode.F3))
        {
            bgMaterial.SetFloat("_ShowVoronoi", 0.25f);
        }
        else if (Input.GetKey(KeyCode.F4))
        {
            bgMaterial.SetFloat("_ShowVoronoi", 0.35f);
        }
        else if (Input.GetKey(KeyCode.F5))
        {
            bgMaterial.SetFloat("_ShowVoronoi", 0.45f);
        }
        else if (Input.GetKey(KeyCode.F6))
        {
            bgMaterial.SetFloat("_ShowVoronoi", 0.55f);
        }
        else if (Input.GetKeyDown(KeyCode.G) && Input.GetKey(KeyCode.LeftAlt) && bgMaterial != null) // randomize all
        {   
            bgMaterial.SetFloat("_ShowVoronoi", 0.6f);
            // Layers V0 to V4 each receive values from the same ranges below; the float
            // Random.Range includes both ends.
            bgMaterial.SetFloat("_Animate", Random.Range(-2.5f, 2.5f));
            bgMaterial.SetFloat("_V0ParallaxStrength", Random.Range(0.0f, 16.0f));
            bgMaterial.SetFloat("_V1ParallaxStrength",  Random.Range(0.0f, 16.0f));
            bgMaterial.SetFloat("_V2ParallaxStrength",   Random.Range(0.0f, 16.0f));
            bgMaterial.SetFloat("_V3ParallaxStrength",   Random.Range(0.0f, 16.0f));
            bgMaterial.SetFloat("_V4ParallaxStrength",   Random.Range(0.0f, 16.0f));
            bgMaterial.SetFloat("_V0Scale",    Random.Range(-10.0f, 10.0f));
            bgMaterial.SetFloat("_V1Scale",     Random.Range(-10.0f, 10.0f));
            bgMaterial.SetFloat("_V2Scale",     Random.Range(-10.0f, 10.0f));
            bgMaterial.SetFloat("_V3Scale",    Random.Range(-10.0f, 10.0f));
            bgMaterial.SetFloat("_V4Scale",    Random.Range(-10.0f, 10.0f));
            bgMaterial.SetFloat("_V0Disp",     Random.Range(-5.0f, 5.0f));
            bgMaterial.SetFloat("_V1Disp",   Random.Range(-5.0f, 5.0f));
            bgMaterial.SetFloat("_V2Disp",     Random.Range(-5.0f, 5.0f));
            bgMaterial.SetFloat("_V3Disp",   Random.Range(-5.0f, 5.0f));
            bgMaterial.SetFloat("_V4Disp",   Random.Range(-5.0f, 5.0f));
            bgMaterial.SetFloat("_V0DispBlur",Random.Range(0.0f, 8.0f));
            bgMaterial.SetFloat("_V1DispBlur",  Random.Range(0.0f, 8.0f));
            bgMaterial.SetFloat("_V2DispBlur",    Random.Range(0.0f, 8.0f));
            bgMaterial.SetFloat("_V3DispBlur",Random.Range(0.0f, 8.0f));
            bgMaterial.SetFloat("_V4DispBlur",Random.Range(0.0f, 8.0f));
            bgMaterial.SetColor("_V0Color", new Color(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f)));
            bgMaterial.SetColor("_V1Color",new Color(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f)));
            bgMaterial.SetColor("_V2Color",  new Color(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f)));
            bgMaterial.SetColor("_V3Color",  new Color(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f)));
            bgMaterial.SetColor("_V4Color",  new Color(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f)));
            bgMaterial.SetFloat("_V0ColorStrength",Random.Range(0.0f, 5.0f));
            bgMaterial.SetFloat("_V1ColorStrength", Random.Range(0.0f, 5.0f));
            bgMaterial.SetFloat("_V2ColorStrength",    Random.Range(0.0f, 5.0f));
            bgMaterial.SetFloat("_V3ColorStrength",Random.Range(0.0f, 5.0f));
            bgMaterial.SetFloat("_V4ColorStrength",Random.Range(0.0f, 5.0f));
            bgMaterial.SetFloat("_V0Invert",Random.Range(0.0f, 1.0f));
            bgMaterial.SetFloat("_V1Invert",Random.Range(0.0f, 1.0f));
            bgMaterial.SetFloat("_V2Invert",Random.Range(0.0f, 1.0f));
            bgMaterial.SetFloat("_V3Invert",Random.Range(0.0f, 1.0f));
            bgMaterial.SetFloat("_V4Invert",Random.Range(0.0f, 1.0f));
        }
    }
 
    public void OnRenderObject()
    {
        if (bgMaterial != null && bgMesh != null )
        {   
            bgMaterial.SetTexture("_DisplMap",displMap);
            bgMaterial.SetFloat("_Width", Screen.width);
            bgMaterial.SetFloat("_Height",  Screen.height);
            // Time is scaled down, e.g. 100 seconds gives 1.0.
            bgMaterial.SetFloat("_AbsTime", Time.time * 0.01f);
            // The rotation offsets are scaled by 0.1, with the sign flipped for X.
            bgMaterial.SetFloat("_RotX", rotDeltaX * -0.1f);
            bgMaterial.SetFloat("_RotY", rotDeltaY * 0.1f);
            bgMaterial.SetFloat("_Zoom", this.zoom);
            // SetPass comes after all the property writes and before DrawMeshNow, which draws with
            // the pass that was set.
            bgMaterial.SetPass(0);
            Graphics.DrawMeshNow(bgMesh, Matrix4x4.identity);
        }
    }
 
    void OnDestroy()
    {
        // The mesh was created at runtime, so it is destroyed here; the loaded material is left
        // alone.
        Destroy(bgMesh);
    }
 
    private float rotDeltaX = 0.0f;
    private float rotDeltaY = 0.0f;
    private float zoom=2.0f;
    private Material bgMaterial = null;
    private Mesh bgMesh = null;
    private Texture2D bgMask = null;
    private Texture2D displMap = null;
}
