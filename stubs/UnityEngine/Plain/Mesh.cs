// Engine stand-in: meshes (plain: vertices and indices kept).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum MeshTopology { Triangles = 0 }

	/// <summary>A mesh that keeps its vertices and the indices of each submesh.</summary>
	public sealed class Mesh : Object
	{
		private Vector3[] _vertices = new Vector3[0];
		private readonly List<int[]> _indices = new List<int[]>();

		public Vector3[] vertices
		{
			get => (Vector3[])_vertices.Clone();
			set => _vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
		}

		public int vertexCount => _vertices.Length;

		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			while (_indices.Count <= submesh)
				_indices.Add(new int[0]);
			_indices[submesh] = (int[])indices.Clone();
		}

		public int[] GetIndices(int submesh) => submesh < _indices.Count ? (int[])_indices[submesh].Clone() : new int[0];

		/// <summary>Appends every instance's vertices (moved by its transform) and its submesh's indices into submesh 0.</summary>
		public void CombineMeshes(CombineInstance[] combine)
		{
			var vertices = new List<Vector3>();
			var indices = new List<int>();
			foreach (var instance in combine)
			{
				if (instance.mesh == null)
					continue;
				int offset = vertices.Count;
				foreach (var vertex in instance.mesh._vertices)
					vertices.Add(instance.transform.MultiplyPoint3x4(vertex));
				foreach (var index in instance.mesh.GetIndices(instance.subMeshIndex))
					indices.Add(index + offset);
			}
			_vertices = vertices.ToArray();
			_indices.Clear();
			_indices.Add(indices.ToArray());
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	/// <summary>Static batching; here it does nothing.</summary>
	public static class StaticBatchingUtility
	{
		public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
		{
		}
	}
}
