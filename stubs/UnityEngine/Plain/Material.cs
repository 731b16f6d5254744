// Engine stand-in: materials and shaders (plain: properties kept and read back).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A material that keeps the properties set on it.</summary>
	public class Material : Object
	{
		private Dictionary<string, float> _floats = new Dictionary<string, float>();
		private Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();
		private Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		private Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		private Dictionary<string, Matrix4x4> _matrices = new Dictionary<string, Matrix4x4>();

		public Material(Shader shader)
		{
			this.shader = shader;
			name = "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			CopyPropertiesFromMaterial(source);
		}

		/// <summary>A material from shader source text; the shader itself is not compiled.</summary>
		public Material(string contents)
			: this(new Shader(""))
		{
		}

		public Shader shader { get; set; }

		public Color color
		{
			get => GetColor("_Color");
			set => SetColor("_Color", value);
		}

		public Texture mainTexture
		{
			get => GetTexture("_MainTex");
			set => SetTexture("_MainTex", value);
		}

		public void SetFloat(string name, float value) => _floats[name] = value;
		/// <summary>
		/// A name never set gives 0 here, and the getters below give clear black, null or identity,
		/// while Unity reads the default the shader declares for that property.
		/// </summary>
		public float GetFloat(string name) => _floats.TryGetValue(name, out var value) ? value : 0f;
		public void SetVector(string name, Vector4 value) => _vectors[name] = value;
		public Vector4 GetVector(string name) => _vectors.TryGetValue(name, out var value) ? value : new Vector4();
		public void SetColor(string name, Color value) => _colors[name] = value;
		public Color GetColor(string name) => _colors.TryGetValue(name, out var value) ? value : new Color(0f, 0f, 0f, 0f);
		public void SetTexture(string name, Texture value) => _textures[name] = value;
		public Texture GetTexture(string name) => _textures.TryGetValue(name, out var value) ? value : null;
		public void SetMatrix(string name, Matrix4x4 value) => _matrices[name] = value;
		public Matrix4x4 GetMatrix(string name) => _matrices.TryGetValue(name, out var value) ? value : Matrix4x4.identity;

		/// <summary>Activates a pass for immediate drawing; nothing is drawn here.</summary>
		public bool SetPass(int pass) => true;

		public void CopyPropertiesFromMaterial(Material source)
		{
			_floats = new Dictionary<string, float>(source._floats);
			_vectors = new Dictionary<string, Vector4>(source._vectors);
			_colors = new Dictionary<string, Color>(source._colors);
			_textures = new Dictionary<string, Texture>(source._textures);
			_matrices = new Dictionary<string, Matrix4x4>(source._matrices);
		}
	}

	/// <summary>A shader by name; every shader is found and supported, none is compiled.</summary>
	public sealed class Shader : Object
	{
		internal Shader(string name)
		{
			this.name = name;
		}

		public static int globalMaximumLOD { get; set; } = int.MaxValue;

		public int maximumLOD { get; set; } = int.MaxValue;

		public bool isSupported => true;

		/// <summary>
		/// This always returns a new shader under the given name, while Unity returns null for a
		/// name that matches no shader.
		/// </summary>
		public static Shader Find(string name) => new Shader(name);
	}
}
