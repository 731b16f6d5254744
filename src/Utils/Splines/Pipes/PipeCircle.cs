/*
 * Places this object on the spline of PipeObject's pipe at parameter PipeObject.T and copies the
 * PipeObject's rotation. Outside play mode it repositions every frame; in play mode it repositions
 * in Start and once more the first time PipeObject reports Started.
 */
using UnityEngine;

namespace Utils.Splines.Pipes
{
    [ExecuteInEditMode]
    public class PipeCircle : MonoBehaviour
    {
        public PipeObject PipeObject;
        
        private void Start()
        {
            DrawCircleTransform();
        }

        private bool _started;
        
        private void Update()
        {
            if (!Application.isPlaying)
            {
                DrawCircleTransform();
            }

            if (!_started && PipeObject != null && PipeObject.Started)
            {
                DrawCircleTransform();
                // The flag keeps the one-time placement from repeating on later frames.
                _started = true;
            }
        }

        private void DrawCircleTransform()
        {
            if (PipeObject == null || PipeObject.Pipe == null)
                return;
            
            transform.position = PipeObject.Pipe.Spline.GetPointFromCache(PipeObject.T).position;
            transform.rotation = PipeObject.transform.rotation;
        }
    }
}
