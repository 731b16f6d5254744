/*
 * Cheap bloom post-effect. OnRenderImage shrinks the frame into m_tempRT with a four-tap
 * downsample that uses the first material and its _Mul and _Strength values. It then blits that
 * small texture to the destination with the second material, which also receives the full-size
 * source as _BackTex. Both materials are created lazily and hidden from saving, and Start sizes
 * the texture or disables the component when something is unsupported.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Very Cheap Bloom")]
public class VeryCheapBloomController : MonoBehaviour
{
	[Range(0.02f, 0.5f)]
	public float RTScale = 0.25f;    
	public float mul = 1.8f;        
	public float strength = 0.9f;
	      
	public Shader downSampleShader;
	public Shader blendShader;
            
	private RenderTexture m_tempRT;
    
	private Material m_Material;
	protected Material material
	{
		get
		{
			if (m_Material == null)
			{
				m_Material = new Material(downSampleShader);
				m_Material.hideFlags = HideFlags.DontSave;
			}
			return m_Material;
		}
	}
    
	private Material m_Material2;
	protected Material material2
	{
		get
		{
			if (m_Material2 == null)
			{
				m_Material2 = new Material(blendShader);
				m_Material2.hideFlags = HideFlags.DontSave;
				material2.SetTexture("_MainTex", m_tempRT);
			}
			return m_Material2;
		}
	}
    
	protected void OnDisable()
	{
		if (m_Material)
		{
			DestroyImmediate( m_Material );
		}
		if (m_Material2)
		{
			DestroyImmediate( m_Material2 );
		}
		// Release frees only the texture's GPU memory; the texture object itself is destroyed in
		// OnDestroy.
		if (m_tempRT)
		{
			m_tempRT.Release();
		}
	}

	protected void OnDestroy()
	{
		if (m_tempRT)
		{
			DestroyImmediate(m_tempRT);
		}
	}

	/// <summary>
	/// Called on start
	/// </summary>
	protected void Start ()
	{
		if (!SystemInfo.supportsImageEffects)
		{
			enabled = false;
			return;
		}
                
		if (!downSampleShader || !blendShader || !material.shader.isSupported)   // support just fine via downsampling
		{
			enabled = false;
			return;
		}                      
		// At an RTScale of 0.25 and 1920x1080, the texture is 480x270, and the int cast truncates
		// any fractions.
		int w = (int)(Screen.width * RTScale);
		int h = (int)(Screen.height * RTScale);       
		m_tempRT = new RenderTexture(w, h, 0, RenderTextureFormat.ARGB32);        
		if (!m_tempRT)
		{
			enabled = false;
			return;
		}
	}
    
	void DownSample4x (RenderTexture source, RenderTexture dest)
	{
		float off = 0.5f;
		// Samples the source at the four diagonal offsets of ±0.5 for each output pixel.
		Graphics.BlitMultiTap (source, dest, material, new Vector2(-off,-off), new Vector2(-off,off), new Vector2(off,off), new Vector2(off,-off) );
	}
	
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		material.SetFloat("_Mul", mul);
		material.SetFloat("_Strength", strength);		
		DownSample4x (source, m_tempRT);
		material2.SetTexture("_BackTex", source);
		Graphics.Blit (m_tempRT, destination, material2);
	}
}
