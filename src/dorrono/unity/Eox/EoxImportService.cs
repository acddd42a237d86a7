/*
 * Builds EoxObject models from an XML scene file. CreatEoxObjects loads the root and first turns
 * its direct mtlMaterial children into MtlMaterial objects. It then turns each direct eoxObject
 * child into an object whose material is looked up among those by ID and whose mesh is imported
 * from a geometry file next to the XML. Materials also go to MtlMaterialService when one is set,
 * and the ObjImporter is created lazily unless one is assigned.
 */
using dorrono.unity.Eox.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using UnityEngine;

namespace dorrono.unity.Eox
{
	public class EoxImportService
	{
		
		public MtlMaterialService MtlMaterialService { get; set; }
		private ObjImporter _objImporter;
		public ObjImporter ObjImporter
		{
			get
			{
				// Created on first access and reused for every later geometry import.
				return this._objImporter ?? (this._objImporter = new ObjImporter());
			}
			set
			{
				this._objImporter = value;
			}
		}

        public List<MtlMaterial> CreateMtlMaterials(IEnumerable<XElement> mtlMaterialElems, string basePath)
		{
			var mtlMaterials = new List<MtlMaterial>();
			foreach (var mtlMaterialElem in mtlMaterialElems)
			{
				mtlMaterials.Add(CreateMtlMaterial(mtlMaterialElem, basePath));
			}
			return mtlMaterials;
		}

		/// <summary>
		/// Splits on single spaces and fills x, y, z in order: "1 0.5" gives (1, 0.5, 0). Extra
		/// items are ignored, and doubled spaces yield an empty item that float.Parse rejects.
		/// </summary>
		private Vector3 ParseVector3(string vector3String)
		{
			Vector3 endResult = new Vector3();
			var items = vector3String.Split(' ');
			for (int i = 0; i < items.Length && i < 3; i++)
			{
				endResult[i] = float.Parse(items[i], CultureInfo.InvariantCulture.NumberFormat);
			}
			return endResult;
		}

		private MtlMaterial CreateMtlMaterial(XElement mtlMaterialElem, string basePath)
		{
			XAttribute attribute;
			MtlMaterial Result = new MtlMaterial();
			Result.BasePath = basePath;
			// type, ID, name, Ka, Kd and Ks are required: if one is missing, Attribute returns
			// null and .Value throws. The attributes below are optional and keep the model's
			// defaults.
			Result.Type = mtlMaterialElem.Attribute("type").Value;
			Result.Id = mtlMaterialElem.Attribute("ID").Value;
			Result.Name = mtlMaterialElem.Attribute("name").Value;
			Result.Ka = ParseVector3(mtlMaterialElem.Attribute("Ka").Value);
			Result.Kd = ParseVector3(mtlMaterialElem.Attribute("Kd").Value);
			Result.Ks = ParseVector3(mtlMaterialElem.Attribute("Ks").Value);
			attribute = mtlMaterialElem.Attribute("Ns");
			if (attribute != null)
			{
				Result.Ns = float.Parse(attribute.Value, CultureInfo.InvariantCulture.NumberFormat);
			}
			attribute = mtlMaterialElem.Attribute("Ni");
			if (attribute != null)
			{
				Result.Ni = float.Parse(attribute.Value, CultureInfo.InvariantCulture.NumberFormat);
			}
			attribute = mtlMaterialElem.Attribute("d");
			if (attribute != null)
			{
				Result.D = float.Parse(attribute.Value, CultureInfo.InvariantCulture.NumberFormat);
			}
			attribute = mtlMaterialElem.Attribute("map_Ka");
			if (attribute != null)
			{
				Result.MapKa = attribute.Value;
			}
			attribute = mtlMaterialElem.Attribute("map_Kd");
			if (attribute != null)
			{
				Result.MapKd = attribute.Value;
			}
			attribute = mtlMaterialElem.Attribute("map_Bump");
			if (attribute != null)
			{
				Result.MapBump = attribute.Value;
			}
			if (this.MtlMaterialService != null)
			{
				this.MtlMaterialService.AddMtlMaterial(Result);
			}
			return Result;
		}

		public List<EoxObject> CreatEoxObjects(string filePath)
		{
			var elem = XElement.Load(filePath);
			var eoxObjectsElem = elem.Elements("eoxObject");
			var mtlMaterialsElem = elem.Elements("mtlMaterial");
			var basePath = Path.GetDirectoryName(filePath);
			// Materials are built first because each object's material is resolved from this list.
			var mtlMaterial = CreateMtlMaterials(mtlMaterialsElem, basePath);
			var eoxObject = new List<EoxObject>();
			foreach (var eoxObjectElem in eoxObjectsElem)
			{
				eoxObject.Add(CreateEoxObject(eoxObjectElem, basePath, mtlMaterial));
			}
			return eoxObject;
		}

		private EoxObject CreateEoxObject(XElement eoxObjectElem, string basePath, List<MtlMaterial> mtlMaterials)
		{
			var eoxObject = new EoxObject();
			eoxObject.Id = eoxObjectElem.Attribute("ID").Value;
			// A missing position, rotation, material or geometry element or attribute throws a
			// NullReferenceException.
			eoxObject.Position = new Vector3()
			{
				x = float.Parse(eoxObjectElem.Element("position").Attribute("X").Value, CultureInfo.InvariantCulture.NumberFormat) * 1f,
				y = float.Parse(eoxObjectElem.Element("position").Attribute("Y").Value, CultureInfo.InvariantCulture.NumberFormat) * 1f,
				z = float.Parse(eoxObjectElem.Element("position").Attribute("Z").Value, CultureInfo.InvariantCulture.NumberFormat) * 1f
			};
			// Only the X component changes sign; the components are stored as read, without
			// normalization.
			eoxObject.Rotation = new Quaternion()
			{
				x = float.Parse(eoxObjectElem.Element("rotation").Attribute("X").Value, CultureInfo.InvariantCulture.NumberFormat) * -1f,
				y = float.Parse(eoxObjectElem.Element("rotation").Attribute("Y").Value, CultureInfo.InvariantCulture.NumberFormat) * 1f,
				z = float.Parse(eoxObjectElem.Element("rotation").Attribute("Z").Value, CultureInfo.InvariantCulture.NumberFormat) * 1f,
				w = float.Parse(eoxObjectElem.Element("rotation").Attribute("W").Value, CultureInfo.InvariantCulture.NumberFormat) * 1f
			};
			var materialId = eoxObjectElem.Element("material").Attribute("ID").Value;
			// Exact ordinal match on ID. No match leaves MtlMaterial null, and among duplicate IDs
			// the first wins.
			var mtlMaterial = mtlMaterials.Find(m => string.Equals(m.Id, materialId));
			eoxObject.MtlMaterial = mtlMaterial;
			eoxObject.MatClass = eoxObjectElem.Element("material").Attribute("matClass").Value;
			var geometryFileName = eoxObjectElem.Element("geometry").Attribute("path").Value;
			// Geometry paths are relative to the XML file's directory.
			var geometryPath = Path.Combine(basePath, geometryFileName);
			eoxObject.Geometry = this.ObjImporter.ImportFile(geometryPath);
			return eoxObject;
		}
	}
}
