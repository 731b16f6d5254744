using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws an outline around one chosen object as an image effect on the camera it is attached to.
/// Start creates a disabled helper camera copied from the host camera, plus a material built from
/// the Outline/Apply shader. Each OnRenderImage moves the target's whole hierarchy onto the outline
/// layer for a moment. It renders only that layer from the host's pose into a temporary texture,
/// passes the texture to the material as _AlphaTex, and blits the source image through the
/// material. The original layers are restored afterwards. Normal and alarm modes choose the colour
/// and width, and alarm mode also pulses the colour.
/// </summary>
public class OutlineEffect : MonoBehaviour
{
    public string LayerName = "Outlined";
    /// <summary>
    /// Maps each GameObject in the outlined hierarchy to the layer it had before the switch.
    /// </summary>
    private Dictionary<GameObject, int> _layerMap = new Dictionary<GameObject, int>();
    public int NormalOutlineWidth = 2;
    public Color NormalOutlineColor = Color.white;
    public int AlarmOutlineWidth = 3;
    public Color AlarmOutlineColor = Color.white;
    public float AlarmPingTime = 5.0f;
    public bool Blocked;

    GameObject _object;
    int _layer;
    bool _alarm;
    float _intens;
    Color _color;
    int _width;
    GameObject _effectObject;
    Camera _effectCamera;
    Material _applyMat;

    public GameObject OutlinedObject
    {
        get { return _object; }
        set
        {
            // While Blocked is true, assignments are ignored and the current target stays.
            if (!Blocked)
            {
                _object = value;
            }
        }
    }

    void SetLayerRecursively(Transform transform, int layer)
    {
        if (_layerMap.ContainsKey(transform.gameObject))
        {
            _layerMap[transform.gameObject] = transform.gameObject.layer;
        }
        else
        {
            _layerMap.Add(transform.gameObject, transform.gameObject.layer);
        }
        // The old layer is saved first, then the layer is overwritten, and the recursion covers
        // every descendant.
        transform.gameObject.layer = layer;
        foreach (Transform child in transform)
        {
            SetLayerRecursively(child, layer);
        }
    }

    void RestoreLayerRecursively(Transform transform)
    {
        // Objects without a saved entry keep their current layer.
        if (_layerMap.ContainsKey(transform.gameObject))
        {
            transform.gameObject.layer = _layerMap[transform.gameObject];
        }
        foreach (Transform child in transform)
        {
            RestoreLayerRecursively(child);
        }
    }

    void Start()
    {
        // The guard prevents the helper camera and material from being created twice.
        if (_effectObject == null)
        {
            _applyMat = new Material(Shader.Find("Outline/Apply"));

            _effectObject = new GameObject("__OUTLINE_EFFECT__");
            _effectCamera = _effectObject.AddComponent<Camera>();
            // Disabled so it draws only when Render is called in OnRenderImage, not in the normal
            // camera pass.
            _effectCamera.enabled = false;
            // Copies the host camera's settings before occlusion culling, clear flags and
            // background are overridden.
            _effectCamera.CopyFrom(GetComponent<Camera>());
            _effectCamera.useOcclusionCulling = false;
            _effectCamera.clearFlags = CameraClearFlags.SolidColor;
            _effectCamera.backgroundColor = Color.clear;

            _layer = LayerMask.NameToLayer(LayerName);

            _effectObject.transform.parent = transform;

            DontDestroyOnLoad(_effectObject);

            SetNormalParams();
        }

    }

    public void SetNormalParams()
    {
        _alarm = false;
        _color = NormalOutlineColor;
        _width = NormalOutlineWidth;
        UpdateParams();
    }

    public void SetAlarmParams()
    {
        _alarm = true;
        _color = AlarmOutlineColor;
        _width = AlarmOutlineWidth;
        UpdateParams();
    }

    /// <summary>
    /// Requires Start to have run, since _applyMat is created there.
    /// </summary>
    public void UpdateParams()
    {
        _applyMat.SetFloat("_OutlineWidth", _width);
        _applyMat.color = _color;
    }

    void OnDestroy()
    {
        // Releases the helper object and material that Start created.
        Destroy(_effectObject);
        Destroy(_applyMat);
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (OutlinedObject != null && _effectObject != null)
        {
            if (_alarm)
            {
                // With AlarmPingTime 5, _intens grows by deltaTime / 5 and wraps to 0 once above
                // 0.3. The colour dims to about 70% over roughly 1.5 seconds, then jumps back to
                // full.
                _intens += Time.deltaTime / AlarmPingTime;
                if (_intens > 0.3) _intens = 0.0f;
                _color = AlarmOutlineColor * (1.0f - _intens);
                _applyMat.color = _color;
            }

            // The helper camera follows the host pose each frame so the outline lines up with the
            // image.
            _effectObject.transform.position = transform.position;
            _effectObject.transform.rotation = transform.rotation;
            _effectCamera.cullingMask = 1 << _layer;

            // Screen-sized with a 16-bit depth buffer, and released after the blit.
            RenderTexture temp = RenderTexture.GetTemporary(Screen.width, Screen.height, 16);

            // Cleared so that only this frame's saved layers are restored.
            _layerMap.Clear();
            SetLayerRecursively(OutlinedObject.transform, _layer);

            // The finally block restores the original layers even if rendering or the blit throws.
            try
            {
                _effectCamera.targetTexture = temp;
                _effectCamera.Render();

                _applyMat.SetTexture("_AlphaTex", temp);

                Graphics.Blit(source, destination, _applyMat);
            }
            finally
            {
                if (OutlinedObject != null)
                {
                    RestoreLayerRecursively(OutlinedObject.transform);
                }
            }

            RenderTexture.ReleaseTemporary(temp);
        }
        else
        {
            // With no target or no effect object, the image passes through unchanged.
            Graphics.Blit(source, destination);
        }
    }
}
