/*
 * Reads an OBJ file and its MTL library into EoxObjects, one per mesh entry the Obj parser
 * produces. Each gets a Unity Mesh and the MTL material named by its material id.
 * CreateMtlMaterials reads the MTL file line by line into MtlMaterial records whose texture paths
 * resolve against the OBJ's folder, and CreatEoxObjects ties meshes and materials together.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

using dorrono.unity.Eox.Models;
using dorrono.unity.Obj;

namespace dorrono.unity.Eox {
    public class ObjImportService {
        public MtlMaterialService MtlMaterialService { get; set; }

        public List<MtlMaterial> CreateMtlMaterials(string fileName, string basePath) {
            MtlMaterial mtlMaterial = null;
            List<MtlMaterial> mtlMaterials = new  List<MtlMaterial>();
            string[] dataStr = File.ReadAllLines(fileName);
            foreach (string line in dataStr) {
                // Fields must be split by single spaces: a tab or a doubled space leaves a value
                // joined or empty, and float.Parse then throws, failing the whole file.
                string[] data = line.Split(' ');
                if (data.Length < 1) {
                    continue;
                }
                // Lines before the first newmtl are skipped, since mtlMaterial is still null; a
                // newmtl line without a name throws.
                if (string.Equals(data[0], "newmtl")) {
                    mtlMaterial = new MtlMaterial() {
                        Name = data[1],
                        Id = data[1],
                        BasePath = basePath,
                    };
                    // A repeated material name adds a second record, and the Find below picks the
                    // first.
                    mtlMaterials.Add(mtlMaterial);
                }
                // Keys are matched case-sensitively; map_Bump and any key not listed fall through
                // unread, so MapBump stays null here.
                if (mtlMaterial != null) {
                    switch (data[0]) {
                    case "#":
                        break;
                    case "Ns":
                        // Invariant parsing reads 0.5 as one half whatever the device's culture.
                        mtlMaterial.Ns = float.Parse(data[1], NumberFormatInfo.InvariantInfo);
                        break;
                    case "Ka":
                        mtlMaterial.Ka = new Vector3(
                            float.Parse(data[1], NumberFormatInfo.InvariantInfo),
                            float.Parse(data[2], NumberFormatInfo.InvariantInfo),
                            float.Parse(data[3], NumberFormatInfo.InvariantInfo));
                        break;
                    case "Kd":
                        mtlMaterial.Kd = new Vector3(
                            float.Parse(data[1], NumberFormatInfo.InvariantInfo),
                            float.Parse(data[2], NumberFormatInfo.InvariantInfo),
                            float.Parse(data[3], NumberFormatInfo.InvariantInfo));
                        break;
                    case "Ks":
                        mtlMaterial.Ks = new Vector3(
                            float.Parse(data[1], NumberFormatInfo.InvariantInfo),
                            float.Parse(data[2], NumberFormatInfo.InvariantInfo),
                            float.Parse(data[3], NumberFormatInfo.InvariantInfo));
                        break;
                    case "Ni":
                        mtlMaterial.Ni = float.Parse(data[1], NumberFormatInfo.InvariantInfo);
                        break;
                    case "d":
                        mtlMaterial.D = float.Parse(data[1], NumberFormatInfo.InvariantInfo);
                        break;
                    case "illum":
                        mtlMaterial.Illum = float.Parse(data[1], NumberFormatInfo.InvariantInfo);
                        break;
                    case "map_Kd":
                        mtlMaterial.MapKd = data[1];
                        break;
                    case "map_Ka":
                        mtlMaterial.MapKa = data[1];
                        break;
                    }
                }
            }
            return mtlMaterials;
        }

        public List<EoxObject> CreatEoxObjects(string filePath) {
            List<EoxObject> eoxObjects = new List<EoxObject>();
            string basePath = Path.GetDirectoryName(filePath);

            // Parse vertices
            Obj.Obj obj = new Obj.Obj(filePath);
            obj.Parse();

            // Read Mats
            List<MtlMaterial> mtlMaterials = CreateMtlMaterials(Path.Combine(basePath, obj.mtllib), basePath);

            List<MeshData> meshDatas = obj.CreateMeshDataList();
            foreach (var meshData in meshDatas) {
                EoxObject eoxObject = new EoxObject();
                eoxObject.Id = meshData.id;
                // No matching name leaves MtlMaterial null, while MatClass still gets the id.
                var mtlMaterial = mtlMaterials.Find(m => string.Equals(m.Id, meshData.materialId));
                eoxObject.MtlMaterial = mtlMaterial;
                eoxObject.MatClass = meshData.materialId;
                Mesh mesh = new Mesh();
                // Vertices are set before triangles because Unity checks triangle indices against
                // the current vertex count when they are assigned.
                mesh.vertices = meshData.tvertices;
                if (meshData.tuvs != null) {
                    mesh.uv = meshData.tuvs;
                }
                if (meshData.tnormals != null) {
                    mesh.normals = meshData.tnormals;
                }
                mesh.triangles = meshData.triangles;
                // These bounds feed renderer.bounds, which LoadEox uses to centre the model.
                mesh.RecalculateBounds();
                eoxObject.Geometry = mesh;
                eoxObjects.Add(eoxObject);
            }
            return eoxObjects;
        }

    }
}
