/*
 * Checks material-driving components by the values they write into plain materials. The fade
 * collector turns each child of a Fadeable-tagged object into a vector of position and inverse
 * squared radius on every frame. The Voronoi controller writes its zoom when OnRenderObject is
 * called.
 */
using UnityEngine;
using Xunit;

/// <summary>Job 31: material drivers, through the values they set (FadeCollector feeding a fade material).</summary>
public class ImageEffectsTests : GameTest
{
	[Fact]
	public void FadeCollectorWritesEachFadeablesChildPositionAndInverseSquaredRadius()
	{
		var fadeable = new GameObject("cloud") { tag = "Fadeable" };
		var near = new GameObject("near");
		near.transform.parent = fadeable.transform;
		near.transform.position = new Vector3(1, 2, 3);
		var far = new GameObject("far");
		far.transform.parent = fadeable.transform;
		far.transform.position = new Vector3(4, 5, 6);
		var material = new Material((Shader)null);
		var collector = new GameObject("fx").AddComponent<FadeCollector>();
		collector.fadeMaterial = material;
		// Radii 2 and 0.5 give 1/4 = 0.25 and 1/0.25 = 4 as the fourth component of _Fade0 and
		// _Fade1, one per child in order.
		collector._fadeableObjRads = new[] { 2f, 0.5f };

		EngineLoop.RunFrames(1);
		Assert.Equal(new Vector4(1, 2, 3, 0.25f), material.GetVector("_Fade0"));
		Assert.Equal(new Vector4(4, 5, 6, 4f), material.GetVector("_Fade1"));

		// Positions follow the objects every frame.
		fadeable.transform.position = new Vector3(10, 0, 0);
		EngineLoop.RunFrames(1);
		// Moving the parent by 10 on x moves near to (11, 2, 3), while its radius term stays 0.25.
		Assert.Equal(new Vector4(11, 2, 3, 0.25f), material.GetVector("_Fade0"));
	}

	[Fact]
	public void VoronoiBackgroundSetsItsDrawValuesWhenACameraRenders()
	{
		var background = new GameObject("bg");
		var renderer = background.AddComponent<MeshRenderer>();
		renderer.sharedMaterial = new Material((Shader)null);
		var voronoi = background.AddComponent<VoronoiController>();
		EngineLoop.RunFrames(1);
		var material = renderer.sharedMaterial;
		// _Zoom is zeroed first, so the 2 read below can only come from the render call.
		material.SetFloat("_Zoom", 0f);

		// The engine sends OnRenderObject after each camera renders.
		voronoi.OnRenderObject();
		Assert.Equal(2f, material.GetFloat("_Zoom"));
	}
}
