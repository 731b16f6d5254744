using UnityEngine;
using Xunit;

/// <summary>Job 30: a camera rig whose pivot blends between weighted nodes (BlendTransform) and a camera following it (FollowTransform).</summary>
public class TransformCameraTests : GameTest
{
	[Fact]
	public void FollowerSitsAtTheWeightedMeanOfTheNodesAndTheCameraFollowsIt()
	{
		var head = new GameObject("Head");
		var hand = new GameObject("hand");
		hand.transform.position = new Vector3(4, 0, 0);
		var pivot = new GameObject("pivot");
		var camera = EngineLoop.CreateMainCamera();
		camera.AddComponent<FollowTransform>().Target = pivot.transform;
		var blend = new GameObject("blend").AddComponent<BlendTransform>();
		// The head node is found by name at start; the hand is given.
		blend.Nodes = new[]
		{
			new BlendTransform.BlendNode { Name = "Head", Weight = 3 },
			new BlendTransform.BlendNode { Object = hand.transform, Weight = 1 },
		};
		blend.Followers = new[] { pivot };

		EngineLoop.RunFrames(2);
		Assert.Equal(new Vector3(1, 0, 0), pivot.transform.position);
		Assert.Equal(new Vector3(1, 0, 0), camera.transform.position);

		head.transform.position = new Vector3(0, 8, 0);
		EngineLoop.RunFrames(2);
		Assert.Equal(new Vector3(1, 6, 0), pivot.transform.position);
		Assert.Equal(new Vector3(1, 6, 0), camera.transform.position);
	}
}
