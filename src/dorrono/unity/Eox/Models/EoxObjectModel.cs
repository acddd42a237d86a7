/*
 * Plain data carriers passed between the importers, the material service and GenericController:
 * EoxObject describes one model part, and MtlMaterial holds the values of one material from an MTL
 * file.
 */
using UnityEngine;

namespace dorrono.unity.Eox.Models {
    public class EoxObject {
        public string Id { get; set; }
        public Vector3 Position { get; set; }
        public Quaternion Rotation { get; set; }
        public MtlMaterial MtlMaterial { get; set; }
        public string MatClass { get; set; }
        public Mesh Geometry { get; set; }
    }

    public class MtlMaterial {
        /// <summary>
        /// -1 marks a value as unset; MtlMaterialService applies Ns, Ni and D only when they are
        /// zero or more.
        /// </summary>
        public MtlMaterial() {
            Ns = -1;
            Ni = -1;
            D = -1;
            Illum = -1;
        }

        public string Type { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public Vector3 Ka { get; set; }
        public Vector3 Kd { get; set; }
        public Vector3 Ks { get; set; }
        public float Ns { get; set; }
        public float Ni { get; set; }
        public float D { get; set; }
        public float Illum { get; set; }
        public string MapKa { get; set; }
        public string MapKd { get; set; }
        public string MapBump { get; set; }
        //generic
        public string BasePath { get; set; }
    }
}
