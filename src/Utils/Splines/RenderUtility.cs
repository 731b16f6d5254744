/*
 * Draws spline caches and road point lists with immediate-mode GL through one lazily created
 * blended material that ignores depth. Each draw method creates the material if needed and sets
 * its pass before GL.Begin. RenderCurve joins consecutive cached points with lines tinted by speed
 * and adds tangent gizmo lines, while RenderSplineRoad fills road.Cache as a triangle strip and
 * then draws red lines over it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Utils.Splines
{
    public class RenderUtility
    {
        public static Texture2D   _testTexture;
        private static Material _lineMaterial;

        public static void RenderSpline(ISpline spline, Color color)
        {
            if (spline == null)
                return;

            RenderCurve(spline.Cache, color);
        }

        public static void RenderCurve(List<SplinePointData> curve, Color color)
        {
            if (curve == null)
                return;

            CreateLineMaterial();
            // SetPass before GL.Begin makes the GL vertices use this material's blending and depth
            // settings.
            _lineMaterial.SetPass(0);

            GL.Begin(GL.LINES);
            GL.Color(color);

            Gizmos.color = Color.yellow;

            for (int i = 0; i < curve.Count - 1; i++)
            {
                // Speed maps to the red channel, so a speed of 100 gives 0.5 and 200 gives 1; the
                // other channels keep the caller's color.
                float velocity = curve[i].velocity / 200;
                GL.Color(new Color(velocity, color.g, color.b, color.a));
                // Draws each point's stored, unnormalized tangent starting from its position.
                Gizmos.DrawLine(curve[i].position, curve[i].position + curve[i].tangent);
                GL.Vertex(curve[i].position);
                GL.Vertex(curve[i+1].position);
            }

            GL.End();

        }

        public static void RenderSplineRoad(SplineRoad road, Color color)
        {
            if (road == null)
                return;

            CreateLineMaterial();
            _lineMaterial.SetPass(0);

            GL.Begin(GL.TRIANGLE_STRIP);

            GL.Color(color);

            // The cache order defines the strip's triangles.
            for (int i = 0; i < road.Cache.Count; i++)
                GL.Vertex(road.Cache[i]);

            GL.End();

            GL.Begin(GL.LINES);
            GL.Color(Color.red);

            // GL.LINES pairs consecutive vertices; the last four cached points are left out of
            // this pass.
            for (int i = 0; i < road.Cache.Count - 4; i++)
                GL.Vertex(road.Cache[i]);

            GL.End();
        }

        private static void CreateLineMaterial()
        {
            // Unity's overloaded bool conversion is false for a destroyed material, so the
            // material is built again after destruction.
            if (!_lineMaterial)
            {
                _lineMaterial = new Material("Shader \"Lines/Colored Blended\" {" +
                                             "SubShader { Pass {  " +
                                             "Blend SrcAlpha OneMinusSrcAlpha  " +
                                             "ZWrite Off ZTest Always Cull Off Fog { Mode Off }  " +
                                             "BindChannels { " +
                                             "Bind \"vertex\", vertex Bind \"color\", color }" +
                                             "} } }");
                // HideAndDontSave keeps the material and its shader hidden and out of saved
                // scenes.
                _lineMaterial.hideFlags = HideFlags.HideAndDontSave;
                _lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
            }
        }
    }
}
