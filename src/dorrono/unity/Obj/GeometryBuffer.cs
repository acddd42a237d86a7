using System.Collections.Generic;
using UnityEngine;

namespace dorrono.unity.Obj
{
    /// <summary>
    /// Collects the parsed OBJ data; faces go to the current group of the current object, which
    /// start as "default" so a file without o or g lines still keeps its faces.
    /// </summary>
    public class GeometryBuffer
    {
        public List<ObjectData> objects = new List<ObjectData>();
        public List<Vector3> vertices = new List<Vector3>();
        public List<Vector2> uvs = new List<Vector2>();
        public List<Vector3> normals = new List<Vector3>();
        public ObjectData current;
        private GroupData _currentGroup;

        public GeometryBuffer()
        {
            PushObject("default");
        }

        public void PushObject(string name)
        {
            current = new ObjectData { name = name };
            objects.Add(current);
            PushGroup("default");
        }

        public void PushGroup(string name)
        {
            _currentGroup = new GroupData { name = name };
            current.groups.Add(_currentGroup);
        }

        /// <summary>
        /// A material change after faces starts a new group named after the material, so each
        /// group keeps a single material.
        /// </summary>
        public void PushMaterialName(string name)
        {
            if (!_currentGroup.isEmpty)
            {
                PushGroup(name);
            }
            _currentGroup.materialName = name;
        }

        public void PushVertex(Vector3 v)
        {
            vertices.Add(v);
        }

        public void PushUV(Vector2 v)
        {
            uvs.Add(v);
        }

        public void PushNormal(Vector3 v)
        {
            normals.Add(v);
        }

        public void PushFace(FaceIndices f)
        {
            _currentGroup.faces.Add(f);
            current.allFaces.Add(f);
        }
    }
}
