/*
 * Full-screen effect on a camera image. OnEnable builds two materials from the assigned shaders,
 * and OnDisable destroys them. OnRenderImage feeds the first material the tuning fields, the
 * cubemap and an inverse view-projection matrix, then blits with each material in turn. It then
 * draws a crosshair quad directly in clip space.
 */
using UnityEngine;

[AddComponentMenu("Image Effects/SSDispl")]
public class SSDisplController : MonoBehaviour
{
	// Material Var
	private Material _material;
	private Material _material2;

	// Cube map refraction
	public float _speedScale			= 0.01f;
	public float _displScale			= 0.05f;
	public float _displFresnelPower		= 1.0f;
	public float _displFresnelInvert 	= 1.0f;
	public float _textureTile			= 1.0f;
	public Cubemap _displCubemap;
	
	public Shader _displShader;
	public Shader _displShader2;
	public GameObject _camera;

	public Material _crossHairMaterial;

	void Start ()
	{
	}

	void OnEnable()
	{
		if (_displCubemap == null)
		{
			Debug.LogError("WTF displ-texture ?");
		}
		
		if (_displShader == null)
		{
			Debug.LogError("WTF displ-shader ?");
		}
		
		if (_material == null)
		{
			_material = new Material(_displShader);
		}

		if (_material2 == null)
		{
			_material2 = new Material(_displShader2);
		}
	}

	void OnDisable()
	{
		if (_material != null)
		{
			DestroyImmediate(_material);
			_material = null;
		}

		if (_material2 != null)
		{
			DestroyImmediate(_material2);
			_material2 = null;
		}
	}
	
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		var v = _camera.GetComponent<Camera>().worldToCameraMatrix;
		var p = _camera.GetComponent<Camera>().projectionMatrix;

		Vector3 pos = _camera.transform.position;
		bool isOVR = OVRSwitcher.IsOVR();

		// set shader vars
		_material.SetFloat("_SpeedScale", _speedScale);
		_material.SetFloat("_DisplScale", _displScale);
		_material.SetFloat("_DisplFresnelPower", _displFresnelPower);
		_material.SetFloat("_DisplFresnelInvert", _displFresnelInvert);
		_material.SetFloat("_TextureTile", _textureTile);		
		// The inverse of projection times view maps clip-space points back to world space.
		_material.SetMatrix("_IvpMatrix", Matrix4x4.Inverse(p * v));
		_material.SetTexture("_MainTex", source);
		_material.SetTexture("_CubeTex", _displCubemap);
		
		// fill buffer with shader output
		Graphics.Blit (source, destination, _material);

		_material2.SetTexture("_MainTex", source);

		Graphics.Blit (source, destination, _material2);

		if (_crossHairMaterial != null)
		{
			_crossHairMaterial.SetPass(0);
			// The width is halved in integer arithmetic before the float division. At 1920x1080,
			// scale is 960/1080 ≈ 0.889, so the quad spans ±0.1125 in x and ±0.1 in y.
			float scale = (float)(Screen.width / 2) / Screen.height;
			// With identity projection and modelview, the vertex coordinates below are used as
			// clip-space positions centred on the view.
			GL.LoadProjectionMatrix(Matrix4x4.identity);
			
			GL.modelview = Matrix4x4.identity;
			GL.Begin(GL.TRIANGLE_STRIP);
			GL.TexCoord2(0f, 0f); GL.Vertex3(-0.1f / scale, -0.1f, 0f);
			GL.TexCoord2(0f, 1f); GL.Vertex3(-0.1f / scale, 0.1f, 0f);
			GL.TexCoord2(1f, 0f); GL.Vertex3(0.1f / scale, -0.1f, 0f);
			GL.TexCoord2(1f, 1f); GL.Vertex3(0.1f / scale, 0.1f, 0f);
			GL.End ();			
		}		
	}
}
