/*
 * Converts an OBJ into an XML scene file named article.eox next to it, plus one OBJ per "g" group
 * in the same directory. ConvertObjToEox reads all lines once and passes them first to
 * WriteMaterials, which turns the first mtllib's MTL blocks into mtlMaterial elements. The same
 * lines then go to WriteEoxObjects, which writes an eoxObject per group and copies that group's
 * lines into its own file. Both write into one eoxScene root, so materials always precede objects.
 * ResolveInBaseDir keeps every group file inside the OBJ's directory.
 */
using dorrono.unity.Eox.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace dorrono.unity.Obj
{
    public class ObjConvertService
    {
        public ObjConvertService()
        {
        }

        /// <summary>
        /// Writes an .obj file in .eox XML format
        /// returns full path of .eox file
        /// </summary>
        /// <param name="objFile"></param>
        /// <returns></returns>
        public string ConvertObjToEox(string objFile)
        {
            string baseDir = Path.GetDirectoryName(objFile);
            // The output name is fixed, so converting any OBJ in the same directory replaces the
            // same article.eox.
            string eoxFileName = Path.Combine(baseDir, "article.eox");

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = ("    ");
            settings.CloseOutput = true;
            settings.OmitXmlDeclaration = false;
            settings.ConformanceLevel = ConformanceLevel.Fragment;

            string[] objLines = File.ReadAllLines(objFile);
            // CloseOutput is set, so disposing the writer also closes the file.
            using (XmlWriter writer = XmlWriter.Create(eoxFileName, settings))
            {
                writer.WriteStartElement("eoxScene");
                WriteMaterials(writer, baseDir, objLines);
                WriteEoxObjects(writer, baseDir, objLines);
                writer.WriteEndElement();
                writer.Flush();
            }

            return eoxFileName;
        }

        /// <summary>
        /// Writes eoxObjects to the given writer and it splits data in seperate .obj files for these.
        /// The creation of one .obj file is triggered by a "g ..." line in the original .obj
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="basePath"></param>
        /// <param name="lines"></param>
        private void WriteEoxObjects(XmlWriter writer, string basePath, string[] lines)
        {
            // we start when the first "g ..." entry appears
            bool inspectingObjects = false;

            StreamWriter objStream = null;
            HashSet<string> objFilePaths = new HashSet<string>();
            foreach (string line in lines)
            {
                if (line.StartsWith("g "))
                {
                    // A new group first closes the previous group's eoxObject element and its
                    // file.
                    if (inspectingObjects)
                    {
                        writer.WriteEndElement();
                        objStream.Close();
                    }
                    inspectingObjects = true;
                    // The ID is the rest of the line after "g ", so "g wheel left" gives the ID
                    // "wheel left" and the file "wheel left.obj".
                    string objectId = Regex.Replace(line, "^g ", string.Empty);
                    string objFileName = objectId + ".obj";
                    // Throws IOException for a name that resolves outside basePath; that happens
                    // before any element for this group is written.
                    string objFilePath = ResolveInBaseDir(basePath, objFileName);
                    writer.WriteStartElement("eoxObject");
                    writer.WriteAttributeString("ID", objectId);

                    // Every object gets position 0,0,0 and rotation 0,0,0,0; nothing from the OBJ
                    // feeds these values.
                    writer.WriteStartElement("position");
                    writer.WriteAttributeString("X", "0");
                    writer.WriteAttributeString("Y", "0");
                    writer.WriteAttributeString("Z", "0");
                    writer.WriteEndElement();

                    writer.WriteStartElement("rotation");
                    writer.WriteAttributeString("X", "0");
                    writer.WriteAttributeString("Y", "0");
                    writer.WriteAttributeString("Z", "0");
                    writer.WriteAttributeString("W", "0");
                    writer.WriteEndElement();

                    writer.WriteStartElement("geometry");
                    // The relative file name is stored, not the resolved full path.
                    writer.WriteAttributeString("path", objFileName);
                    writer.WriteEndElement();

                    // A file is rewritten when first met in this conversion and appended to after.
                    objStream = objFilePaths.Add(objFilePath)
                        ? File.CreateText(objFilePath) : File.AppendText(objFilePath);
                }
                if (inspectingObjects)
                {
                    // Each usemtl line inside a group adds a material child to the open eoxObject,
                    // using the same name for ID and matClass.
                    if (line.StartsWith("usemtl"))
                    {
                        string matId = Regex.Replace(line, "^usemtl ", string.Empty);
                        writer.WriteStartElement("material");
                        writer.WriteAttributeString("ID", matId);
                        writer.WriteAttributeString("matClass", matId);
                        writer.WriteEndElement();
                    }
                    objStream.WriteLine(line);

                }
            }
            // Closes the last group; when the OBJ has no "g " line, no eoxObject is written and no
            // stream was opened.
            if (inspectingObjects)
            {
                writer.WriteEndElement();
                objStream.Close();
            }
        }

        /// <summary>
        /// Builds the prefix with a trailing separator so that "/data2/x.obj" is not accepted under
        /// "/data". With basePath "/data", "../x.obj" resolves to "/x.obj" and throws. An empty
        /// basePath resolves against the current directory. The comparison is ordinal, so it is
        /// case-sensitive.
        /// </summary>
        private static string ResolveInBaseDir(string basePath, string fileName)
        {
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
            string prefix = baseFull.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? baseFull : baseFull + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(Path.Combine(baseFull, fileName));
            if (!full.StartsWith(prefix, StringComparison.Ordinal))
            {
                throw new IOException("Object file name leads outside of the base directory: " + fileName);
            }
            return full;
        }

        /// <summary>
        /// Uses only the first mtllib line. When there is none, mtlFilePath stays empty,
        /// File.Exists returns false, and no material elements are written.
        /// </summary>
        private void WriteMaterials(XmlWriter writer, string basePath, string[] lines)
        {
            Match match;
            string mtlFilePath = string.Empty;
            foreach (string line in lines)
            {
                if ((match = Regex.Match(line, @"^mtllib (.*)$")).Success)
                {
                    mtlFilePath = Path.Combine(basePath, match.Groups[1].Value);
                    break;
                }
            }

            MtlMaterial mtlMaterial = null;
            List<MtlMaterial> mtlMaterials = new List<MtlMaterial>();

            if (File.Exists(mtlFilePath))
            {
                string[] lines2 = File.ReadAllLines(mtlFilePath);
                bool inMtlMaterial = false;
                foreach (string line in lines2)
                {
                    string[] parts = line.Split(' ');
                    if (parts.Length < 1)
                        continue;
                    // A newmtl line closes the previous mtlMaterial element before opening a new
                    // one, so every block becomes its own element.
                    if (string.Equals(parts[0], "newmtl"))
                    {
                        if (inMtlMaterial)
                        {

                            writer.WriteEndElement();
                        }
                        inMtlMaterial = true;
                        mtlMaterial = new MtlMaterial { Name = parts[1], Id = parts[1] };
                        mtlMaterials.Add(mtlMaterial);
                        writer.WriteStartElement("mtlMaterial");
                        writer.WriteAttributeString("type", "MTL");
                        writer.WriteAttributeString("ID", parts[1]);
                        writer.WriteAttributeString("name", parts[1]);
                    }
                    // Values are copied as raw text onto the open element's attributes; Ka, Kd and
                    // Ks join their three tokens with single spaces.
                    if (inMtlMaterial && mtlMaterial != null)
                    {
                        switch (parts[0])
                        {
                            case "#":
                                break;
                            case "Ns":
                                writer.WriteAttributeString("Ns", parts[1]);
                                break;
                            case "Ka":
                                writer.WriteAttributeString("Ka", parts[1] + " " + parts[2] + " " + parts[3]);
                                break;
                            case "Kd":
                                writer.WriteAttributeString("Kd", parts[1] + " " + parts[2] + " " + parts[3]);
                                break;
                            case "Ks":
                                writer.WriteAttributeString("Ks", parts[1] + " " + parts[2] + " " + parts[3]);
                                break;
                            case "Ni":
                                writer.WriteAttributeString("Ni", parts[1]);
                                break;
                            case "d":
                                writer.WriteAttributeString("d", parts[1]);
                                break;
                            case "illum":
                                // The illum value is written under the attribute name "illium".
                                writer.WriteAttributeString("illium", parts[1]);
                                break;
                            case "map_Kd":
                                writer.WriteAttributeString("map_Kd", parts[1]);
                                break;
                            case "map_Ka":
                                writer.WriteAttributeString("map_Ka", parts[1]);
                                break;
                        }
                    }
                }

                // Closes the last open mtlMaterial element.
                if (inMtlMaterial)
                {
                    writer.WriteEndElement();
                }
            }

        }

    }
}
