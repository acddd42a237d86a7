/*
 * Data holders for OBJ import: an object with named groups of faces, each group optionally tied to
 * a material, and a MeshData set of buffers sized for one mesh.
 */
using System.Collections.Generic;
using UnityEngine;
namespace dorrono.unity.Obj
{
	public class ObjectData
	{
		public string name;

		public List<GroupData> groups;

		public List<FaceIndices> allFaces;

		public ObjectData()
		{
			this.groups = new List<GroupData>();
			this.allFaces = new List<FaceIndices>();
		}
	}
	public class GroupData
	{
		public string name;

		public string materialName;

		public List<FaceIndices> faces;

		/// <summary>
		/// True when no faces have been added to the group.
		/// </summary>
		public bool isEmpty
		{
			get
			{
				return this.faces.Count == 0;
			}
		}

		public GroupData()
		{
			this.faces = new List<FaceIndices>();
		}
	}
	public class MeshData
	{
		public Vector3[] tvertices;

		public Vector2[] tuvs;

		public Vector3[] tnormals;

		public bool hasUvs;

		public bool hasNormals;

		public int[] triangles;

		public string materialId;

		public string id;

		/// <summary>
		/// Every array gets length iMaxIdx; the UV and normal arrays stay null unless flagged, so
		/// check hasUvs and hasNormals before using them.
		/// </summary>
		public MeshData(int iMaxIdx, bool hasUvs, bool hasNormals)
		{
			this.hasUvs = hasUvs;
			this.hasNormals = hasNormals;
			this.tvertices = new Vector3[iMaxIdx];
			if (hasUvs)
			{
				this.tuvs = new Vector2[iMaxIdx];
			}
			if (hasNormals)
			{
				this.tnormals = new Vector3[iMaxIdx];
			}
			this.triangles = new int[iMaxIdx];
		}
	}
}
