/*
 * Produces a bloom image effect: each frame is reduced into a smaller temporary texture, blurred
 * one or more times, then combined with the untouched frame. OnRenderImage drives the chain,
 * calling DownSample4x once and FourTapCone once per softness pass. The three materials are
 * static, so every instance shares them; OnDisable destroys them and the next property access
 * rebuilds them. Start switches the component off when image effects or the downsample shader are
 * unsupported.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Awesome Bloom")]
public class AwesomeBloomController : MonoBehaviour
{
    /// <summary>
    /// Fraction of the source size used for the working textures; at 0.25 a 1920×1080 frame is
    /// processed at 480×270 after the int truncation below.
    /// </summary>
    [Range(0.1f, 0.9f)]
    public float RTScale = 0.25f;
    [Range(0.01f, 85.0f)]
    public float spread = 0.5f;
    [Range(1, 3)]    
    public int bloomSoftness = 1;
    public float strength = 3.0f;

    public Shader downSampleShader;
    public Shader blurShader;
    public Shader combineShader;

    static Material m_Material;
    static Material m_Material2;
    static Material m_MaterialF;

    /// <summary>
    /// Builds the material on first use, and HideAndDontSave keeps it out of the hierarchy and out
    /// of saved scenes. A destroyed material compares equal to null, so this rebuilds it after
    /// OnDisable.
    /// </summary>
    protected Material material
    {
        get
        {
            if (m_Material == null)
            {
                m_Material = new Material(downSampleShader);
                m_Material.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_Material;
        }
    }

    protected Material material2
    {
        get
        {
            if (m_Material2 == null)
            {
                m_Material2 = new Material(blurShader);
                m_Material2.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_Material2;
        }
    }

    protected Material materialf
    {
        get
        {
            if (m_MaterialF == null)
            {
                m_MaterialF = new Material(combineShader);
                m_MaterialF.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_MaterialF;
        }
    }

    protected void OnDisable()
    {
        if (m_Material)
        {
            DestroyImmediate(m_Material);
        }
        if (m_Material2)
        {
            DestroyImmediate(m_Material2);
        }
        if (m_MaterialF)
        {
            DestroyImmediate(m_MaterialF);
        }
    }

    protected void Start()
    {
        if (!SystemInfo.supportsImageEffects)
        {
            enabled = false;
            return;
        }            
        // Testing downSampleShader first stops the material property from building a Material from
        // a null shader.
        if (!downSampleShader || !material.shader.isSupported)
        {
            enabled = false;
            return;
        }                
    }

    public void FourTapCone(RenderTexture source, RenderTexture dest, int iteration)
    {
        float off = 0.0f;
        material2.SetFloat("_Spread", spread);
        Graphics.BlitMultiTap(source, dest, material2,
            new Vector2(-off, -off),
            new Vector2(-off, off),
            new Vector2(off, off),
            new Vector2(off, -off)
        );
    }

    private void DownSample4x(RenderTexture source, RenderTexture dest)
    {
        // Four taps at ±0.5 on both axes, one toward each corner around the sample point.
        float off = 0.5f;
        Graphics.BlitMultiTap(source, dest, material,
            new Vector2(-off, -off),
            new Vector2(-off, off),
            new Vector2(off, off),
            new Vector2(off, -off)
        );
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        float ww = source.width * RTScale;
        float hh = source.height * RTScale;

        RenderTexture buffer = RenderTexture.GetTemporary((int)ww, (int)hh, 0, RenderTextureFormat.ARGB32);            
        DownSample4x(source, buffer);        

        // Each pass blurs into a fresh temporary and releases the previous one, so exactly one
        // buffer is held after the loop and released at the end; with a softness of 0 the
        // downsampled image goes straight to the combine pass.
        for (int i = 0; i < bloomSoftness; i++)
        {
            RenderTexture buffer2 = RenderTexture.GetTemporary((int)ww, (int)hh, 0);
            FourTapCone(buffer, buffer2, i);
            RenderTexture.ReleaseTemporary(buffer);
            buffer = buffer2;
        }

        materialf.SetFloat("_Strength", strength);
        materialf.SetTexture("_MainTex", buffer); // blurred image
        materialf.SetTexture("_BackTex", source); // sharp image
        Graphics.Blit(buffer, destination, materialf);
                
        RenderTexture.ReleaseTemporary(buffer);
    }
}
