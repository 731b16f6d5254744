// Engine stand-in: cameras (plain: values kept, nothing drawn).
namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

	/// <summary>A camera that keeps its settings; rendering does nothing. Projections follow its transform and field of view.</summary>
	public class Camera : Behaviour
	{
		private const float NearClipPlane = 0.3f;

		public float fieldOfView { get; set; } = 60f;
		public float farClipPlane { get; set; } = 1000f;
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture { get; set; }
		public bool useOcclusionCulling { get; set; } = true;

		/// <summary>The first enabled camera whose active GameObject is tagged "MainCamera", or null.</summary>
		public static Camera main
		{
			get
			{
				// FindObjectsOfType sees only live components on active objects.
				foreach (var camera in FindObjectsOfType<Camera>())
				{
					if (camera.enabled && camera.gameObject.tag == "MainCamera")
						return camera;
				}
				return null;
			}
		}

		/// <summary>World to camera space (camera looks down its -z, as in the engine).</summary>
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				var m = Matrix4x4.Inverse(transform.localToWorldMatrix);
				m.m20 = -m.m20;
				m.m21 = -m.m21;
				m.m22 = -m.m22;
				m.m23 = -m.m23;
				return m;
			}
		}

		/// <summary>Perspective projection from fieldOfView (vertical, degrees), the screen aspect and the clip planes.</summary>
		public Matrix4x4 projectionMatrix
		{
			get
			{
				float aspect = Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
				float f = 1f / (float)System.Math.Tan(fieldOfView * System.Math.PI / 360.0);
				float near = NearClipPlane, far = farClipPlane;
				var m = new Matrix4x4();
				m.m00 = f / aspect;
				m.m11 = f;
				m.m22 = (far + near) / (near - far);
				m.m23 = 2f * far * near / (near - far);
				m.m32 = -1f;
				return m;
			}
		}

		/// <summary>Copies the settings and the transform's position and rotation of another camera.</summary>
		public void CopyFrom(Camera other)
		{
			fieldOfView = other.fieldOfView;
			farClipPlane = other.farClipPlane;
			cullingMask = other.cullingMask;
			clearFlags = other.clearFlags;
			backgroundColor = other.backgroundColor;
			targetTexture = other.targetTexture;
			useOcclusionCulling = other.useOcclusionCulling;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
		}

		public void Render()
		{
		}

		public bool RenderToCubemap(Cubemap cubemap) => true;

		public bool RenderToCubemap(RenderTexture cubemap, int faceMask) => true;

		/// <summary>Viewport point (0..1 across the view, z = distance in front of the camera).</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			var view = worldToCameraMatrix.MultiplyPoint3x4(position);
			var clip = projectionMatrix.MultiplyPoint(view);
			return new Vector3((clip.x + 1f) / 2f, (clip.y + 1f) / 2f, -view.z);
		}

		/// <summary>The ray from the camera through a screen point in pixels.</summary>
		internal Ray ScreenPointToRay(Vector2 position)
		{
			float x = Screen.width > 0 ? position.x / Screen.width * 2f - 1f : 0f;
			float y = Screen.height > 0 ? position.y / Screen.height * 2f - 1f : 0f;
			var toWorld = Matrix4x4.Inverse(projectionMatrix * worldToCameraMatrix);
			var near = toWorld.MultiplyPoint(new Vector3(x, y, -1f));
			var far = toWorld.MultiplyPoint(new Vector3(x, y, 1f));
			return new Ray(near, far - near);
		}
	}
}
