/*
 * Tests the merging of meshes under Batch-tagged objects. Piece adds one-triangle meshes with
 * renderers under a tagged group, at world positions. One frame runs RuntimeBatch's start, then
 * the tests inspect the batcher's single child mesh and the sources' active flags.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Job 32: RuntimeBatch merges the meshes under a Batch-tagged group into one child mesh at start.</summary>
public class BatchingTests : GameTest
{
	/// <summary>
	/// The triangle spans (0,0,0), (1,0,0) and (0,1,0) locally, so its world vertices show where
	/// the piece was placed.
	/// </summary>
	static GameObject Piece(string name, GameObject parent, Vector3 position, Material material)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.position = position;
		var mesh = new Mesh();
		mesh.vertices = new[] { Vector3.zero, Vector3.right, Vector3.up };
		mesh.SetIndices(new[] { 0, 1, 2 }, MeshTopology.Triangles, 0);
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		go.AddComponent<MeshRenderer>().sharedMaterial = material;
		return go;
	}

	[Fact]
	public void TaggedGroupIsMergedIntoOneWorldSpaceMeshAndItsSourcesHidden()
	{
		// The level defines the tags Batch1..Batch9 that Start looks up.
		var tagger = new GameObject("tagger");
		for (int i = 2; i <= 9; i++)
			tagger.tag = "Batch" + i;
		// With the throwaway object gone, rocks is the only holder of a Batch tag.
		Object.DestroyImmediate(tagger);
		var rocks = new GameObject("rocks") { tag = "Batch1" };
		var rockMaterial = new Material((Shader)null) { name = "Rock" };
		var a = Piece("a", rocks, new Vector3(0, 0, 10), rockMaterial);
		var b = Piece("b", rocks, new Vector3(5, 0, 10), rockMaterial);
		var dots = Piece("dots", rocks, new Vector3(9, 9, 9), new Material((Shader)null) { name = "Points" });
		var batcher = new GameObject("batcher").AddComponent<RuntimeBatch>();

		EngineLoop.RunFrames(1);

		Assert.Equal(1, batcher.transform.childCount);
		var merged = batcher.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh;
		var vertices = merged.vertices;
		// Two rock pieces of three vertices each make 6; the Points piece adds none.
		Assert.Equal(6, vertices.Length);
		Assert.Contains(new Vector3(0, 0, 10), vertices);
		// Piece b's local (1,0,0) at position (5,0,10) lands at (6,0,10): vertices are stored in
		// world space.
		Assert.Contains(new Vector3(6, 0, 10), vertices);
		// Indices are renumbered so the merged triangles cover 0 to 5 exactly once.
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, merged.GetIndices(0).OrderBy(i => i));
		Assert.False(a.activeSelf);
		Assert.False(b.activeSelf);
		// A filtered material ("points") is left as it was.
		Assert.True(dots.activeSelf);

		// Showing the objects again reactivates the hidden sources.
		batcher.ShowObjects(true);
		Assert.True(a.activeSelf && b.activeSelf);
	}

	[Fact]
	public void EmptyLeafAndMeshlessFilterInAGroupAreSkippedAndThePiecesMaterialIsUsed()
	{
		var rocks = new GameObject("rocks");
		// Counting down leaves rocks tagged Batch1 after its last assignment.
		for (int i = 9; i >= 1; i--)
			rocks.tag = "Batch" + i;
		// Collected first: a grouping leaf with no renderer, then a filter with no mesh yet.
		new GameObject("group").transform.parent = rocks.transform;
		var hollow = new GameObject("hollow");
		hollow.transform.parent = rocks.transform;
		hollow.AddComponent<MeshFilter>();
		var rockMaterial = new Material((Shader)null) { name = "Rock" };
		Piece("a", rocks, Vector3.zero, rockMaterial);
		Piece("b", rocks, Vector3.right, rockMaterial);
		var batcher = new GameObject("batcher").AddComponent<RuntimeBatch>();

		EngineLoop.RunFrames(1);

		Assert.Equal(1, batcher.transform.childCount);
		var merged = batcher.transform.GetChild(0);
		// Still 6: only a and b contribute; the renderless leaf and the meshless filter add no
		// vertices.
		Assert.Equal(6, merged.GetComponent<MeshFilter>().sharedMesh.vertexCount);
		Assert.StartsWith("Rock", merged.GetComponent<Renderer>().sharedMaterial?.name);
	}
}
