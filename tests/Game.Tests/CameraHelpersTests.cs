/*
 * Runs two camera helpers through engine frames and checks what they visibly change. The
 * field-of-view changer follows the Vertical axis into its cameras and its label. The range
 * checker logs the renderers that lie inside its distance.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Job 30: transform and camera helpers.
/// </summary>
public class CameraHelpersTests : GameTest
{
	[Fact]
	public void FovChangerTurnsTheFieldOfViewWithTheAxisAndShowsIt()
	{
		var camera = EngineLoop.CreateMainCamera().GetComponent<Camera>();
		var changer = new GameObject("fov").AddComponent<FovChanger>();
		changer.Cameras = new[] { camera };
		changer.text = new GameObject("label").AddComponent<Text>();
		// Full axis for one frame should raise the Camera default of 60 degrees by exactly one.
		Input.SetAxis("Vertical", 1f);

		EngineLoop.RunFrames(1);

		Assert.Equal(61f, camera.fieldOfView);
		// The label holds the same value formatted with two decimals, built here with the same
		// format so the culture matches.
		Assert.Equal(61f.ToString("0.00"), changer.text.text);
	}

	[Fact]
	public void ObjectRangeCheckRecordsRenderersWithinItsDistance()
	{
		EngineLoop.CreateMainCamera();
		var near = new GameObject("near");
		near.AddComponent<MeshRenderer>();
		near.transform.position = new Vector3(8, 0, 0);
		var far = new GameObject("far");
		far.AddComponent<MeshRenderer>();
		far.transform.position = new Vector3(0, 0, 12);
		// Near lies 8 units from the origin and far lies 12, so only near falls inside distance
		// 10.
		new GameObject("checker").AddComponent<ObjectRangeCheck>().distance = 10;

		EngineLoop.RunFrames(2);

		Assert.Contains(Logs, l => l.EndsWith("Added potential close object: near"));
		Assert.DoesNotContain(Logs, l => l.EndsWith("Added potential close object: far"));
	}
}
