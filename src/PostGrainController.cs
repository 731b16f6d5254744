/*
 * Applies a grain and displacement image effect in one blit, sending the strength, tiling and
 * displacement settings plus both textures to a single static, lazily built material each frame.
 * Start disables the component when image effects or the grain shader are unsupported, and
 * OnDisable destroys the material so the next access rebuilds it.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Post Grain")]
public class PostGrainController : MonoBehaviour
{
    public float strength = 0.5f;
    public float tile = 5.0f;
    public float displStrength = 0.05f;
    public float displMarks;

    public Shader grainShader;
    public Texture2D grainTexture;
    public Texture2D dispTexture;

    static Material m_Material;

    protected Material material
    {
        get
        {
            if (m_Material == null)
            {
                m_Material = new Material(grainShader);
                m_Material.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_Material;
        }
    }

    protected void OnDisable()
    {
        if (m_Material)
        {
            DestroyImmediate(m_Material);
        }
    }

    protected void Start()
    {
        if (!SystemInfo.supportsImageEffects)
        {
            enabled = false;
            return;
        }
        // Checking grainShader first stops the material property from building a Material from a
        // null shader.
        if (!grainShader || !material.shader.isSupported)
        {
            enabled = false;
            return;
        }                
    }        

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        material.SetFloat("_Strength", strength);
        material.SetFloat("_Tile", tile);
        material.SetFloat("_DispStrength", displStrength);
        material.SetFloat("_DispMarks", displMarks);
        material.SetTexture("_MainTex", source);
        material.SetTexture("_GrainTex", grainTexture);
        material.SetTexture("_DispTex", dispTexture);
        Graphics.Blit(source, destination, material);
    }
}
