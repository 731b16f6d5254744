/*
 * Renders light rays from an object named __GODRAYS as seen by the camera tagged MainCamera. Each
 * frame the source is masked and reduced to a small texture, optionally blurred, blurred radially
 * toward the light's viewport position, softened once more and combined with the original frame.
 * Start locates both objects and checks shader support; OnRenderImage stops early when either is
 * missing. The four static materials are shared by every instance, destroyed in OnDisable and
 * rebuilt on next access.
 */
using System;
using UnityEngine;

[AddComponentMenu("Image Effects/Rays")]
public class RaysController : MonoBehaviour
{
    /// <summary>
    /// Fraction of source size for all working textures; 1280×720 at 0.25 is processed at 320×180.
    /// </summary>
    [Range(0.1f, 0.9f)]
    public float RTScale = 0.25f;
    [Range(0.1f, 3f)]
    public float blurLength = 1.0f;
    [Range(0, 3)]
    public int raySoftness = 1;    
    public float maskIntensity = 1.0f;
    public float intensity = 1.0f;
    public float strength = 1.0f;    
    public float step1 = 1.0f;
    public float step2 = 1.0f;
    public float step3 = 1.0f;
    public float step4 = 1.0f;

    private Rect looseVP = new Rect(-0.1f, -0.1f, 1.1f, 1.1f);
    public RenderTexture rt;

    public Shader downSampleShader;
    public Shader radialBlurShader;
    public Shader blurShader;
    public Shader combineShader;

    public Texture2D maskTexture;

    GameObject currentCamera;
    GameObject godRays;

    static Material m_Material;
    static Material m_Material2;
    static Material m_MaterialBlur;
    static Material m_MaterialF;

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
                m_Material2 = new Material(radialBlurShader);
                m_Material2.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_Material2;
        }
    }

    protected Material materialblur
    {
        get
        {
            if (m_MaterialBlur == null)
            {
                m_MaterialBlur = new Material(blurShader);
                m_MaterialBlur.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_MaterialBlur;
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
        if (m_MaterialBlur)
        {
            DestroyImmediate(m_MaterialBlur);
        }
        if (m_MaterialF)
        {
            DestroyImmediate(m_MaterialF);
        }
    }
    
    protected void Start()
    {
        currentCamera = GameObject.FindGameObjectWithTag("MainCamera");
        godRays = GameObject.Find("__GODRAYS");

        // maskTexture must be assigned, since its wrap mode is set before any check.
        maskTexture.wrapMode = TextureWrapMode.Clamp;

        if (currentCamera == null || godRays == null)
        {
            if (currentCamera == null)
            {
                Debug.LogError(" No \"MainCamera\" tag located for godrays. Expect a grey screen !");
            }

            if (godRays == null)
            {
                Debug.LogError(" No \"__GODRAYS\" object located. Expect a grey screen !");
            }

            // Deactivates the whole GameObject, not just this component, yet the rest of Start
            // still runs.
            gameObject.SetActive(false);
        }

        if (!SystemInfo.supportsImageEffects)
        {
            enabled = false;
            return;
        }
        // Testing downSampleShader first keeps the material property from being built from a null
        // shader.
        if (!downSampleShader || !material.shader.isSupported)
        {
            enabled = false;
            return;
        }    
    }

    /// <summary>
    /// Four taps with zero offsets, so every tap reads the same point and the pass's result depends
    /// only on material m.
    /// </summary>
    public void FourTapCone(RenderTexture source, RenderTexture dest, Material m)
    {
        float off = 0.0f;
        Graphics.BlitMultiTap(source, dest, m,
            new Vector2(-off, -off),
            new Vector2(-off, off),
            new Vector2(off, off),
            new Vector2(off, -off)
        );
    }

    private void DownSample4x(RenderTexture source, RenderTexture dest)
    {
        float off = 0.5f;
        Graphics.BlitMultiTap(source, dest, material,
            new Vector2(-off, -off),
            new Vector2(-off, off),
            new Vector2(off, off),
            new Vector2(off, -off)
        );
    }

    private void RadialSample2(RenderTexture source, RenderTexture dest)
    {
        float off = 0.0f;
        Graphics.BlitMultiTap(source, dest, material2,
            new Vector2(-off, -off),
            new Vector2(-off, off),
            new Vector2(off, off),
            new Vector2(off, -off)
        );
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {                
        // The mouse position is only a starting value: it is replaced by the light's position or
        // the method returns.
        float inScreenX = Input.mousePosition.x / Screen.width;
        float inScreenY = Input.mousePosition.y / Screen.height;

        if (currentCamera != null && godRays != null)
        {
            Camera cam = currentCamera.GetComponent<Camera>();
            // Viewport coordinates put the light at (0.5, 0.5) when centred on screen and outside
            // 0..1 when off screen.
            Vector3 screenPt = cam.WorldToViewportPoint(godRays.transform.position);

            inScreenX = screenPt.x;
            inScreenY = screenPt.y;
        }
        else
        {
            // Without either object nothing is blitted to destination this frame.
            return;
        }

        int ww = (int)(source.width * RTScale);
        int hh = (int)(source.height * RTScale);

        RenderTexture buffer = RenderTexture.GetTemporary(ww, hh, 0);
        RenderTexture buffer2 = RenderTexture.GetTemporary(ww, hh, 0);

        // wraping
        source.wrapMode = TextureWrapMode.Clamp;
        // Clamp makes taps past an edge reuse edge texels instead of wrapping to the opposite
        // side.
        buffer.wrapMode = TextureWrapMode.Clamp;
        buffer2.wrapMode = TextureWrapMode.Clamp;

        material.SetFloat("_MaskIntensity", maskIntensity);
        material.SetFloat("_CurX", inScreenX);
        material.SetFloat("_CurY", inScreenY);
        material.SetTexture("_MaskTex", maskTexture);
        DownSample4x(source, buffer);

        // Each pass writes a new temporary and releases the old one, so buffer ends up as the only
        // blur result; raySoftness 0 skips blurring.
        for (int i = 0; i < raySoftness; i++)
        {
            RenderTexture buffer3 = RenderTexture.GetTemporary(ww, hh, 0);
            buffer3.wrapMode = TextureWrapMode.Clamp;
            FourTapCone(buffer, buffer3, materialblur);
            RenderTexture.ReleaseTemporary(buffer);
            buffer = buffer3;
        }

        material2.SetFloat("_BlurLen", blurLength);
        material2.SetFloat("_CurX", inScreenX);
        material2.SetFloat("_CurY", inScreenY);
        material2.SetFloat("_Step1Inc", step1);
        material2.SetFloat("_Step2Inc", step2);
        material2.SetFloat("_Step3Inc", step3);
        material2.SetFloat("_Step4Inc", step4);
        // Reads the blurred buffer and writes into buffer2, which has been idle since it was
        // allocated.
        RadialSample2(buffer, buffer2);

        RenderTexture buffer4 = RenderTexture.GetTemporary(ww, hh, 0);
        buffer4.wrapMode = TextureWrapMode.Clamp;
        // The downsample material is reused here with zero offsets, and its mask and light
        // settings from above still apply.
        FourTapCone(buffer2, buffer4, material);

        RenderTexture.ReleaseTemporary(buffer2);
        buffer2 = buffer4;

        materialf.SetTexture("_MainTex", buffer2);
        materialf.SetTexture("_BackTex", source);
        materialf.SetFloat("_Intensity", intensity);
        // Strength below 0.6 is raised: 0.3 becomes 0.6, while 1.0 passes unchanged.
        materialf.SetFloat("_Strength", Mathf.Max(0.6f, strength));
        Graphics.Blit(buffer2, destination, materialf);

        // buffer2 now holds buffer4 and buffer holds the last blur result, so these two releases
        // free every temporary still held.
        RenderTexture.ReleaseTemporary(buffer2);
        RenderTexture.ReleaseTemporary(buffer);
    }
}
