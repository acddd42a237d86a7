/*
 * Turns MtlMaterial data into Unity materials on the Standard (Specular setup) shader and caches
 * them. Material data is registered by Id, and CreateMaterial builds at most one Material per
 * registered entry, so every caller asking for the same Id shares one instance. The string
 * overload works only for an Id registered earlier.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using dorrono.unity.Eox.Models;
using dorrono.unity.CircleMenu;

namespace dorrono.unity.Eox {
    public class MtlMaterialService {
        private Dictionary<MtlMaterial, Material> _cache = new Dictionary<MtlMaterial, Material>();

        private Dictionary<string, MtlMaterial> _mtlMaterials = new Dictionary<string, MtlMaterial>();

        /// <summary>
        /// The first entry registered for an Id is kept; a later one with the same Id is ignored
        /// and the earlier one returned, so its values never reach a material. A null Id throws, as
        /// Dictionary rejects null keys.
        /// </summary>
        public MtlMaterial AddMtlMaterial(MtlMaterial mtlMaterial) {
            if (!_mtlMaterials.ContainsKey(mtlMaterial.Id)) {
                _mtlMaterials[mtlMaterial.Id] = mtlMaterial;
            }
            return _mtlMaterials[mtlMaterial.Id];
        }

        public Material CreateMaterial(MtlMaterial mtlMaterial2) {
            var mtlMaterial = AddMtlMaterial(mtlMaterial2);
            if (!_cache.ContainsKey(mtlMaterial)) {
                Shader shader = Shader.Find("Standard (Specular setup)");
                Debug.Log("MtlMaterialService.CreateMaterial(): Id: " + mtlMaterial.Id + "; Find Shader: " + shader.name);
                Material material = new Material(shader);
                material.name = mtlMaterial.Id;

                bool hasMap = false;
                // A black Kd counts as unset and keeps the shader's default colour; the same zero
                // test treats Ks and Ka below as unset.
                if (mtlMaterial.Kd != Vector3.zero) {
                    material.SetColor("_Color", new Color(mtlMaterial.Kd[0], mtlMaterial.Kd[1], mtlMaterial.Kd[2]));
                }
                if (mtlMaterial.MapKd != null) {
                    var path = Path.Combine(mtlMaterial.BasePath, mtlMaterial.MapKd);
                    if (File.Exists(path)) {
                        hasMap = true;
                        material.SetTexture("_MainTex", TextureLoader.LoadTexture(path, true));
                    }
                }
                if (mtlMaterial.MapBump != null) {
                    var path = Path.Combine(mtlMaterial.BasePath, mtlMaterial.MapBump);
                    if (File.Exists(path)) {
                        material.SetTexture("_BumpMap", TextureLoader.LoadTexture(path, true));
                        material.EnableKeyword("_NORMALMAP");
                    }
                }
                if (mtlMaterial.Ks != Vector3.zero) {
                    // Ks of (1, 1, 1) gives a specular colour of (0.05, 0.05, 0.05); Ka is scaled
                    // the same way into the emission colour.
                    float r = 0.05f;
                    material.SetColor("_SpecColor", new Color(mtlMaterial.Ks[0] * r, mtlMaterial.Ks[1] * r, mtlMaterial.Ks[2] * r));
                }
                if (mtlMaterial.Ka != Vector3.zero) {
                    float r = 0.05f;
                    material.SetColor("_EmissionColor", new Color(mtlMaterial.Ka[0] * r, mtlMaterial.Ka[1] * r, mtlMaterial.Ka[2] * r));
                    material.EnableKeyword("_EMISSION");
                }

                // With D of 0 and a diffuse map set, the transparency block is skipped and the
                // material stays opaque; otherwise a D of 0.5 gives alpha 0.5 with alpha blending.
                var hack = mtlMaterial.D == 0 && mtlMaterial.MapKd != null;
                if (mtlMaterial.D >= 0 && mtlMaterial.D < 1 && !hack) {
                    Debug.Log("MtlMaterialService.CreateMaterial(): Id: " + mtlMaterial.Id + "; D: " + mtlMaterial.D);
                    var color = material.color;
                    color.a = mtlMaterial.D;
                    material.SetColor("_Color", color);
                    // Setting _Mode alone changes no keywords or blend states on the Standard
                    // shader, so blending, depth writes, keywords and the transparent render queue
                    // are all set by hand.
                    material.SetFloat("_Mode", 3);
                    material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                    material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                    material.SetInt("_ZWrite", 0);
                    material.DisableKeyword("_ALPHATEST_ON");
                    material.EnableKeyword("_ALPHABLEND_ON");
                    material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                    material.renderQueue = 3000;
                }
                if (mtlMaterial.Ns >= 0) {
                    // Ns of 250 gives a glossiness of 0.25.
                    material.SetFloat("_Glossiness", mtlMaterial.Ns / 1000f);
                }
                if (mtlMaterial.Ns >= 0) {
                    material.SetFloat("_Shininess", mtlMaterial.Ns);
                }
                if (mtlMaterial.Ni >= 0) {
                    material.SetFloat("_OpticalDensity", mtlMaterial.Ni);
                }
                _cache[mtlMaterial] = material;
            }
            return _cache[mtlMaterial];
        }

        public Material CreateMaterial(string id) {
            return CreateMaterial(_mtlMaterials[id]);
        }
    }
}
