/*
 * Reads Wavefront OBJ text into a GeometryBuffer and, when the OBJ names an mtllib, reads that MTL
 * file into a list of material records. Parse does this synchronously from disk. Load does it as a
 * coroutine through WWW, fetching the OBJ, then the MTL, then each diffuse texture in turn.
 * SetGeometryData fills the shared buffer and sets mtllib, and hasMaterials then decides whether
 * SetMaterialData runs. CreateMeshDataList later walks the buffer's objects and groups and expands
 * their indexed faces into flat per-corner arrays, split into chunks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace dorrono.unity.Obj
{
    public class Obj
    {
        /// <summary>
        /// Holds the values of one newmtl block as SetMaterialData reads them; a field the file
        /// never sets keeps its default, so colors are (0,0,0,0) and alpha is 0.
        /// </summary>
        private class MaterialData
        {
            public string name;
            public Color ambient;
            public Color diffuse;
            public Color specular;
            public float shininess;
            public float alpha;
            public int illumType;
            public string diffuseTexPath;
            public Texture2D diffuseTex;
        }

        /// <summary>
        /// Directory prefix of the path given to Load, with its trailing slash, or empty; the MTL
        /// and texture names are appended to it.
        /// </summary>
        private string basepath;
        private const string O = "o";
        private const string G = "g";
        private const string V = "v";
        private const string VT = "vt";
        private const string VN = "vn";
        private const string F = "f";
        private const string MTL = "mtllib";
        private const string UML = "usemtl";
        private const string NML = "newmtl";
        private const string NS = "Ns";
        private const string KA = "Ka";
        private const string KD = "Kd";
        private const string KS = "Ks";
        private const string D = "d";
        private const string TR = "Tr";
        private const string ILLUM = "illum";
        private const string MAP_KD = "map_Kd";

        /// <summary>
        /// Set from an mtllib line, and a later line overwrites an earlier one; null means no
        /// material library, which is what hasMaterials tests.
        /// </summary>
        public string mtllib;
        private GeometryBuffer buffer;
        private string _objFile;
        /// <summary>
        /// Null until SetMaterialData runs, so it must not be read when hasMaterials is false.
        /// </summary>
        private List<MaterialData> materialData;
        public Obj(string objFile)
        {
            _objFile = objFile;
            buffer = new GeometryBuffer();
        }

        /// <summary>
        /// Resolves the MTL file next to the OBJ. Textures are not loaded and Build is not called
        /// on this path, so it only fills the buffer and materialData.
        /// </summary>
        public GeometryBuffer Parse()
        {
            /* Determine base directory */
            string baseDir = Path.GetDirectoryName(_objFile);
            string objFileText = File.ReadAllText(_objFile);
            SetGeometryData(objFileText);
            if (hasMaterials)
            {
                // Path.Combine returns mtllib unchanged when it is a rooted path.
                string mtlString = File.ReadAllText(Path.Combine(baseDir, mtllib));
                SetMaterialData(mtlString);
            }
            return buffer;
        }

        /// <summary>
        /// Each yield return of a WWW suspends until that download finishes when run as a Unity
        /// coroutine, so the OBJ, MTL and textures load one after another. The base path is taken
        /// up to the last '/': "models/cube.obj" gives "models/", while "cube.obj" gives an empty
        /// prefix.
        /// </summary>
        public IEnumerator Load(string path)
        {
            /* Split the path and name apart */
            basepath = path.IndexOf("/") == -1 ? string.Empty : path.Substring(0, path.LastIndexOf("/") + 1);

            /* Get obj text */
            WWW loader = new WWW(path);
            yield return loader;
            string objFileText = loader.text;
            SetGeometryData(objFileText);

            if (hasMaterials)
            {
                /* Get material text */
                loader = new WWW(basepath + mtllib);
                yield return loader;
                string objmaterialText = loader.text;
                SetMaterialData(objmaterialText);

                /* for all materials, get the textures */
                foreach (MaterialData m in materialData)
                {
                    // Only materials with a map_Kd line download a texture; the rest keep
                    // diffuseTex null, and GetMaterial checks for that.
                    if (m.diffuseTexPath != null)
                    {
                        WWW texloader = new WWW(basepath + m.diffuseTexPath);
                        yield return texloader;
                        m.diffuseTex = texloader.texture;
                    }
                }
            }

            /* Build the objects */
            Build();
        }
        #region Geometry
        /// <summary>
        /// Splits on '\n' and then on single spaces, so the fields on a line must be separated by
        /// exactly one space. A trailing '\r' is removed by Trim before the split.
        /// </summary>
        void SetGeometryData(string data)
        {
            string[] lines = data.Split("\n"[0]);
            for (int l = 0; l < lines.Length; l++)
            {
				string line = lines [l];

				#region Remove Comments
				// Everything from the first '#' onward is dropped, so a line that is only a
				// comment becomes empty and matches no case.
				if (line.IndexOf ("#") != -1)
				{
					line = line.Substring (0, line.IndexOf ("#"));
				}
				#endregion
                string[] p = line.Trim().Split(" "[0]);

                switch (p[0])
                {
                    case O:
                        buffer.PushObject(p[1].Trim());
                        break;
                    case G:
                        // The group name is the whole rest of the line after "g", so "g wheel
                        // left" keeps "wheel left"; an object name from "o" keeps only the first
                        // token.
                        buffer.PushGroup(line.Trim().Substring(G.Length).Trim());
                        break;
                    case V:
                        buffer.PushVertex(new Vector3(cf(p[1]), cf(p[2]), cf(p[3])));
                        break;
                    case VT:
                        buffer.PushUV(new Vector2(cf(p[1]), cf(p[2])));
                        break;
                    case VN:
                        buffer.PushNormal(new Vector3(cf(p[1]), cf(p[2]), cf(p[3])));
                        break;
                    case F:
                        // A polygon with n corners is fanned from its first corner into n-2
                        // triangles. For "f 1 2 3 4", p has 5 tokens, so faceLength is 4 and
                        // triangles is 2. The token indices are {1,2,3} and then {1,3,4}.
                        int faceLength = p.Length - 1;
                        int triangles = faceLength - 2;
                        int[] a = new int[3] { 1, 2, 3 };
                        for (int f = 0; f < triangles; f++)
                        {
                            for (int j = 0; j < 3; j++)
                            {
                                // A corner token is v, v/vt, v//vn or v/vt/vn; a missing or empty
                                // part is stored as -1.
                                string[] p_in = p[a[j]].Trim().Split("/"[0]);
                                FaceIndices fi;
                                fi = new FaceIndices();
                                // OBJ indices start at 1, so "1" becomes 0. Text that is not a
                                // number makes ci return 0, which becomes -1.
                                fi.vi = ci(p_in[0]) - 1;
                                if (p_in.Length > 1 && p_in[1] != string.Empty)
                                {
                                    fi.vu = ci(p_in[1]) - 1;
                                }
                                else { fi.vu = -1; }
                                if (p_in.Length > 2 && p_in[2] != string.Empty)
                                {
                                    fi.vn = ci(p_in[2]) - 1;
                                }
                                else { fi.vn = -1; }
                                buffer.PushFace(fi);
                            }
                            /* Do next triangle */
                            a[1]++;
                            a[2]++;
                        }
                        break;
                    case MTL:
                        // Only the first token is kept, so a library name that contains spaces is
                        // cut at the first space.
                        mtllib = p[1].Trim();
                        break;
                    case UML:
                        buffer.PushMaterialName(p[1].Trim());
                        break;
                }
            }
        }

        /// <summary>
        /// Parses with the en-US culture so '.' is the decimal separator on any device locale; an
        /// empty or non-numeric token throws FormatException.
        /// </summary>
        float cf(string v)
        {
            return Convert.ToSingle(v.Trim(), new CultureInfo("en-US"));
        }

        /// <summary>
        /// The TryParse result is ignored, so text that is not an integer yields 0.
        /// </summary>
        int ci(string v)
        {
            int val;
            int.TryParse(v.Trim(), out val);
            return val;
        }
        #endregion

        #region Material
        bool hasMaterials { get { return mtllib != null; } }

        /// <summary>
        /// Keywords must start the line because it is not trimmed before splitting. Properties that
        /// come before the first newmtl go to a MaterialData that is never added to the list.
        /// </summary>
        void SetMaterialData(string data)
        {
			string[] lines = data.Split("\n"[0]);
            materialData = new List<MaterialData>();
            MaterialData current = new MaterialData();
            for (int l = 0; l < lines.Length; l++)
            {
                string line = lines[l];
                if (line.IndexOf("#") != -1)
                {
                    line = line.Substring(0, line.IndexOf("#"));
                }
                string[] p = line.Split(" "[0]);
                switch (p[0])
                {
                    case NML:
                        current = new MaterialData();
                        current.name = p[1].Trim();
                        materialData.Add(current);
                        break;
                    case KA:
                        current.ambient = gc(p);
                        break;
                    case KD:
                        current.diffuse = gc(p);
                        break;
                    case KS:
                        current.specular = gc(p);
                        break;
                    case NS:
                        // Ns is divided by 1000, so "Ns 250" gives a shininess of 0.25.
                        current.shininess = cf(p[1]) / 1000;
                        break;
                    // d and Tr both write alpha, so whichever line comes later in a block wins.
                    case D:
                    case TR:
                        current.alpha = cf(p[1]);
                        break;
                    case MAP_KD:
                        /* I am ignoring lots of the attributes that it could hold */
                        current.diffuseTexPath = p[1].Trim();
                        break;
                    case ILLUM:
                        current.illumType = ci(p[1]);
                        break;
                }
            }
        }

        /// <summary>
        /// illum 2 selects the "Specular" shader and sets its specular color and shininess; any
        /// other value, including the default 0, selects "Diffuse". Every material gets the diffuse
        /// color, and it gets a texture only if one was downloaded.
        /// </summary>
        Material GetMaterial(MaterialData md)
        {
            Material mat;
            switch (md.illumType)
            {
                case 2:
                    mat = new Material(Shader.Find("Specular"));
                    mat.SetColor("_SpecColor", md.specular);
                    mat.SetFloat("_Shininess", md.shininess);
                    break;
                default:
                    mat = new Material(Shader.Find("Diffuse"));
                    break;
            }
            mat.SetColor("_Color", md.diffuse);
            if (md.diffuseTex != null)
            {
                mat.SetTexture("_MainTex", md.diffuseTex);
            }

            return mat;
        }

        /// <summary>
        /// Reads p[1] to p[3] as red, green and blue; the three-argument Color constructor sets
        /// alpha to 1.
        /// </summary>
        Color gc(string[] p)
        {
            return new Color(cf(p[1]), cf(p[2]), cf(p[3]));
        }
        #endregion
        /// <summary>
        /// Creates one Material per parsed material, keyed by name, or a single VertexLit entry
        /// named "default" when no library was named. Dictionary.Add throws ArgumentException if
        /// two newmtl blocks share a name.
        /// </summary>
        void Build()
        {
            Dictionary<string, Material> materialList = new Dictionary<string, Material>();
            if (hasMaterials)
            {
                foreach (MaterialData md in materialData)
                {
                    materialList.Add(md.name, GetMaterial(md));
                }
            }
            else
            {
                materialList.Add("default", new Material(Shader.Find("VertexLit")));
            }
        }

		/// <summary>
		/// Vertices are not shared: each face corner gets its own slot, and triangles[k] is k. A
		/// group with up to limit corners becomes one MeshData. Larger groups are chunked, so
		/// 130000 corners give chunks of 64998, 64998 and 4.
		/// </summary>
		public List<MeshData> CreateMeshDataList ()
		{
			List<MeshData> retval = new List<MeshData> ();

			foreach (ObjectData od in buffer.objects)
			foreach (GroupData gd in od.groups) {
				MeshData meshData = null;
				// 64998 is 3 × 21666, so a chunk boundary always falls between triangles, because
				// faces are pushed three corners at a time.
				int limit = 64998;
				int iCounter = 0;
				for (int i = 0, l = gd.faces.Count; i < l; i++) {
					if (i == 0 || iCounter >= limit) {
						iCounter = 0;
						int nv = Mathf.Min (limit, l - i);
						// Whether the chunk carries UVs and normals is decided only from the
						// group's first face.
						meshData = new MeshData (nv, gd.faces [0].vu >= 0, gd.faces [0].vn >= 0);
						meshData.id = gd.name;
						meshData.materialId = gd.materialName;
						retval.Add (meshData);
					}
					meshData.tvertices [iCounter] = buffer.vertices [gd.faces [i].vi];
					if (meshData.tuvs != null) {
						meshData.tuvs [iCounter] = buffer.uvs [gd.faces [i].vu];
					}
					if (meshData.tnormals != null) {
						meshData.tnormals [iCounter] = buffer.normals [gd.faces [i].vn];
					}
					meshData.triangles [iCounter] = iCounter;
					iCounter++;
				}
			}

			return retval;
		}
    }
}
