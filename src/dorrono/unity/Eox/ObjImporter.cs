/*
 * Reads an OBJ file through the Obj parser and merges all its MeshData parts into one Unity Mesh.
 * Each part's vertices, uvs and normals are appended, and its triangle indices are shifted past
 * the vertices already added.
 */
using System.Collections.Generic;
using dorrono.unity.Obj;
using UnityEngine;

namespace dorrono.unity.Eox
{
    public class ObjImporter
    {
        /// <summary>
        /// Joins every part of the OBJ file into one mesh; uvs and normals are set only when every
        /// part has them.
        /// </summary>
        public Mesh ImportFile(string filePath)
        {
            var obj = new Obj.Obj(filePath);
            obj.Parse();
            var vertices = new List<Vector3>();
            var uvs = new List<Vector2>();
            var normals = new List<Vector3>();
            var triangles = new List<int>();
            foreach (MeshData meshData in obj.CreateMeshDataList())
            {
                // For example, after a first part of 4 vertices the offset is 4, so the second
                // part's index 0 becomes 4.
                int offset = vertices.Count;
                vertices.AddRange(meshData.tvertices);
                if (meshData.tuvs != null)
                {
                    uvs.AddRange(meshData.tuvs);
                }
                if (meshData.tnormals != null)
                {
                    normals.AddRange(meshData.tnormals);
                }
                foreach (int index in meshData.triangles)
                {
                    triangles.Add(index + offset);
                }
            }
            var mesh = new Mesh();
            mesh.vertices = vertices.ToArray();
            // A part without uvs leaves fewer uvs than vertices. For example, parts of 4 and 3
            // vertices with uvs only on the first give 4 uvs for 7 vertices, so no uvs are set.
            if (uvs.Count > 0 && uvs.Count == vertices.Count)
            {
                mesh.uv = uvs.ToArray();
            }
            if (normals.Count > 0 && normals.Count == vertices.Count)
            {
                mesh.normals = normals.ToArray();
            }
            // Set after the vertices, because Unity checks triangle indices against the vertex
            // count when they are assigned.
            mesh.triangles = triangles.ToArray();
            mesh.RecalculateBounds();
            return mesh;
        }
    }
}
