/*
 * Imports a Mesh from the given file with a new ObjImporter on every call, sharing no state.
 */
using dorrono.unity.Eox.Models;
using UnityEngine;

namespace dorrono.unity.Eox
{
    public class EoxImporter
    {
        public Mesh ImportFile(string filePath)
        {
			var objImporter = new ObjImporter();
			var mesh = objImporter.ImportFile(filePath);
			return mesh;
		}
    }
}
