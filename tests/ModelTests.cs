/*
 * Exercises the model pipeline: parsing OBJ text into mesh parts, importing OBJ and EOX files into
 * objects with geometry and MTL materials, converting OBJ to EOX, and fetching remote OBJ files
 * with their MTL and textures into the cache. File-based tests write their inputs into fresh
 * temporary folders through Write. The remote tests start a local catalog server, point the
 * process proxy at it and wait on callbacks with World.Await.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using dorrono.unity.Eox;
using dorrono.unity.Eox.Models;
using dorrono.unity.EoxRemote;
using dorrono.unity.Obj;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ModelTests
    {
        /// <summary>
        /// Four corners of a unit square; group front holds one quad, and group back holds two
        /// triangles that switch material from blue to green midway, which the parse test expects
        /// to become a part of its own.
        /// </summary>
        private const string ThreeGroups =
            "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\n" +
            "g front\nusemtl red\nf 1 2 3 4\n" +
            "g back\nusemtl blue\nf 1 3 2\nusemtl green\nf 1 4 3\n";

        /// <summary>
        /// Face indices are global, so the second object's face 4 5 6 refers to its own three
        /// vertices after the first three.
        /// </summary>
        private const string TwoObjects =
            "o left\nv 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\n" +
            "o right\nv 5 0 0\nv 6 0 0\nv 5 1 0\nf 4 5 6\n";

        private static string Write(string folder, string name, string text)
        {
            var path = Path.Combine(folder, name);
            // Creating the parent folder lets names carry subfolders, such as parts/a.obj.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void ObjImportServiceTurnsTheChairIntoATexturedPart()
        {
            var service = new ObjImportService { MtlMaterialService = new MtlMaterialService() };

            var seat = Assert.Single(service.CreatEoxObjects(Path.Combine(World.Data, "models", "chair", "chair.obj")));
            var material = service.MtlMaterialService.CreateMaterial(seat.MtlMaterial);

            Assert.Equal("fabric", seat.MatClass);
            // 36 vertices for 36 triangle indices means no vertex is shared between triangle
            // corners.
            Assert.Equal(36, seat.Geometry.vertexCount);
            Assert.Equal(36, seat.Geometry.uv.Length);
            Assert.Equal(36, seat.Geometry.triangles.Length);
            Assert.Equal("fabric", material.mainTexture.name);
            Assert.Equal(new Color(0.35f, 0.5f, 0.75f), material.color);
        }

        [Fact]
        public void ObjSplitsQuadsKeepsOneMaterialPerGroupAndTheFacesOfEveryObject()
        {
            var folder = new TempFolder().Path;
            var obj = new Obj(Write(folder, "groups.obj", ThreeGroups));
            obj.Parse();

            var parts = obj.CreateMeshDataList();

            Assert.Equal(new[] { "front", "back", "green" }, parts.Select(p => p.id));
            Assert.Equal(new[] { "red", "blue", "green" }, parts.Select(p => p.materialId));
            // The quad 1 2 3 4 is split into triangles 1 2 3 and 1 3 4; with corners (0,0), (1,0),
            // (1,1), (0,1) that gives x values 0 1 1 0 1 0 and y values 0 0 1 0 1 1.
            Assert.Equal(new[] { 0f, 1f, 1f, 0f, 1f, 0f }, parts[0].tvertices.Select(v => v.x));
            Assert.Equal(new[] { 0f, 0f, 1f, 0f, 1f, 1f }, parts[0].tvertices.Select(v => v.y));
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, parts[0].triangles);
            // The text has no vt lines, so no texture coordinates are set.
            Assert.Null(parts[0].tuvs);

            obj = new Obj(Write(folder, "objects.obj", TwoObjects));
            obj.Parse();
            parts = obj.CreateMeshDataList();
            Assert.Equal(2, parts.Count);
            // The x values 5 6 5 show that indices 4 to 6 resolved to the second object's
            // vertices.
            Assert.Equal(new[] { 0f, 1f, 0f, 5f, 6f, 5f }, parts.SelectMany(p => p.tvertices).Select(v => v.x));
        }

        [Fact]
        public void ConvertingAgainRewritesThePartFilesAndMeshDataKeepsItsUvAndNormalFlags()
        {
            var folder = new TempFolder().Path;
            var obj = Write(folder, "model.obj", "g part\nv 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\n");
            new ObjConvertService().ConvertObjToEox(obj);
            var part = File.ReadAllText(Path.Combine(folder, "part.obj"));
            // A second conversion of the same file must leave part.obj with the same text as the
            // first wrote, so output is rewritten rather than appended.
            new ObjConvertService().ConvertObjToEox(obj);
            Assert.Equal(part, File.ReadAllText(Path.Combine(folder, "part.obj")));

            var data = new MeshData(3, true, true);
            Assert.True(data.hasUvs);
            Assert.True(data.hasNormals);
        }

        [Fact]
        public void EoxImporterJoinsEveryPartIntoOneMesh()
        {
            var mesh = new EoxImporter().ImportFile(Write(new TempFolder().Path, "groups.obj", ThreeGroups));

            // Six corners from the two quad triangles plus three for each of the two back
            // triangles make 12 vertices, and the indices run 0 to 11, so each part's triangles
            // are offset past the parts before it.
            Assert.Equal(12, mesh.vertexCount);
            Assert.Equal(Enumerable.Range(0, 12), mesh.triangles);
            Assert.Equal(new Vector3(1, 1, 0), mesh.bounds.max);
        }

        [Fact]
        public void EoxImportFindsMaterialsByIdAndGeometryBesideTheFile()
        {
            var folder = Path.Combine(new TempFolder().Path, "scene");
            Write(folder, Path.Combine("parts", "a.obj"), "v 0 0 0\nv 2 0 0\nv 0 3 0\nf 1 2 3\n");
            // Both objects share this fragment, so both load the same geometry from parts/a.obj,
            // resolved against the folder of model.eox.
            var part = "<position X=\"0\" Y=\"0.1\" Z=\"0\"/><rotation X=\"0\" Y=\"0\" Z=\"0\" W=\"1\"/><geometry path=\"parts/a.obj\"/>";
            var eox = Write(folder, "model.eox",
                "<eoxScene>" +
                "<mtlMaterial type=\"MTL\" ID=\"red\" name=\"Red\" Ka=\"0 0 0\" Kd=\"1 0 0\" Ks=\"0 0 0\"/>" +
                "<mtlMaterial type=\"MTL\" ID=\"blue\" name=\"Blue\" Ka=\"0 0 0\" Kd=\"0 0 1\" Ks=\"0 0 0\" d=\"0.5\"/>" +
                "<eoxObject ID=\"one\">" + part + "<material ID=\"blue\" matClass=\"Body\"/></eoxObject>" +
                "<eoxObject ID=\"two\">" + part + "<material ID=\"gold\" matClass=\"Trim\"/></eoxObject>" +
                "</eoxScene>");
            var service = new EoxImportService { MtlMaterialService = new MtlMaterialService() };

            var parts = service.CreatEoxObjects(eox);

            Assert.Equal(new[] { "one", "two" }, parts.Select(p => p.Id));
            Assert.Equal("Blue", parts[0].MtlMaterial.Name);
            Assert.Equal(0.5f, parts[0].MtlMaterial.D);
            // The object asks for material gold, which the scene does not declare, so it gets no
            // MTL material but keeps its matClass.
            Assert.Null(parts[1].MtlMaterial);
            Assert.Equal("Trim", parts[1].MatClass);
            Assert.Equal(0.1f, parts[0].Position.y);
            Assert.Equal(new Vector3(2, 3, 0), parts[1].Geometry.bounds.max);
            // Red is used by no object, yet the material service can still build it by id after
            // the import.
            Assert.Equal(new Color(1, 0, 0), service.MtlMaterialService.CreateMaterial("red").color);
        }

        [Fact]
        public void MtlDissolveDecidesTransparencyAndNsTheGlossiness()
        {
            var service = new MtlMaterialService();
            // Every material shares Ns 250 and a red diffuse, and uses the chair folder as base so
            // a map_Kd name like fabric.png can be found.
            Material Make(string id, float d, string map = null)
            {
                return service.CreateMaterial(new MtlMaterial
                {
                    Id = id,
                    D = d,
                    MapKd = map,
                    Ns = 250,
                    Kd = new Vector3(1, 0, 0),
                    BasePath = Path.Combine(World.Data, "models", "chair")
                });
            }

            // Dissolve values 0 and 0.5 switch to transparent mode 3 with render queue 3000 and
            // carry the dissolve into the colour's alpha.
            foreach (var d in new[] { 0f, 0.5f })
            {
                var transparent = Make("d" + d, d);
                Assert.Equal(3f, transparent.GetFloat("_Mode"));
                Assert.Equal(3000, transparent.renderQueue);
                Assert.Equal(d, transparent.color.a);
                Assert.True(transparent.IsKeywordEnabled("_ALPHABLEND_ON"));
            }
            // Dissolve 1, the -1 of an absent value, and dissolve 0 together with a diffuse
            // texture all stay opaque: no _Mode property, queue 2000, alpha 1.
            foreach (var opaque in new[] { Make("one", 1f), Make("absent", -1f), Make("textured", 0f, "fabric.png") })
            {
                Assert.False(opaque.HasProperty("_Mode"));
                Assert.Equal(2000, opaque.renderQueue);
                Assert.Equal(1f, opaque.color.a);
            }
            Assert.Equal(0.25f, Make("gloss", 1f).GetFloat("_Glossiness"), 4);
        }

        [Fact]
        public void ChairObjConvertsToAnEoxThatImports()
        {
            // Reading Server starts the shared catalog server once and points the proxy at it;
            // NewDataPath gives the cache an empty folder.
            _ = World.Server;
            World.NewDataPath();
            Exception error = null;
            string eox = null;
            // The callback maps a null file to an empty string so the wait below ends on failure
            // as well as on success.
            new ObjRemoteCacheService().GetCacheAndConvertToEox(World.Demo + "models/chair/chair.obj", (ex, file) => { error = ex; eox = file ?? ""; });
            Assert.True(World.Await(() => eox != null));
            Assert.Null(error);

            var service = new EoxImportService { MtlMaterialService = new MtlMaterialService() };
            var seat = Assert.Single(service.CreatEoxObjects(eox));

            Assert.Equal("article.eox", Path.GetFileName(eox));
            Assert.Equal("seat", seat.Id);
            Assert.Equal("fabric", seat.MatClass);
            Assert.Equal(36, seat.Geometry.vertexCount);
            Assert.Equal("fabric", service.MtlMaterialService.CreateMaterial(seat.MtlMaterial).mainTexture.name);
        }

        [Fact]
        public void ObjCacheFetchesTheMtlAndTexturesOfAFileNamedWithHyphensAndDots()
        {
            var served = new TempFolder().Path;
            // Hyphens and several dots in the file name check that the mtl and png named inside
            // the files are fetched beside the obj.
            Write(served, Path.Combine("lamp", "desk-lamp.v2.obj"), "mtllib desk-lamp.mtl\nv 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\n");
            Write(served, Path.Combine("lamp", "desk-lamp.mtl"), "newmtl m\nmap_Kd desk-lamp.png\n");
            Write(served, Path.Combine("lamp", "desk-lamp.png"), "png");
            World.NewDataPath();
            var server = World.ServeFrom(served);
            Exception error = null;
            string obj = null;
            new ObjRemoteCacheService().GetCache(World.Demo + "lamp/desk-lamp.v2.obj", (ex, file) => { error = ex; obj = file ?? ""; });
            Assert.True(World.Await(() => obj != null));
            server.Stop();
            // Reading Server points the proxy back at the shared catalog server after the private
            // one stops, for later tests.
            _ = World.Server;

            Assert.Null(error);
            Assert.Equal("desk-lamp.v2.obj", Path.GetFileName(obj));
            Assert.Equal("png", File.ReadAllText(Path.Combine(Path.GetDirectoryName(obj), "desk-lamp.png")));
        }

        [Fact]
        public void CacheServicesRefuseNamesOutsideTheirFolder()
        {
            var served = new TempFolder().Path;
            Write(served, Path.Combine("evil", "evil.obj"), "mtllib evil.mtl\nv 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\n");
            // The texture name climbs out of the evil folder with ../, so the fetch must fail.
            Write(served, Path.Combine("evil", "evil.mtl"), "newmtl m\nmap_Kd ../evil.png\n");
            Write(served, Path.Combine("evil", "evil.png"), "png");
            Write(served, "evil.png", "png");
            var dataPath = World.NewDataPath();
            var server = World.ServeFrom(served);
            Exception error = null;
            bool called = false;
            new ObjRemoteCacheService().GetCache(World.Demo + "evil/evil.obj", (ex, file) => { error = ex; called = true; });
            Assert.True(World.Await(() => called));
            server.Stop();
            _ = World.Server;

            Assert.NotNull(error);
            // GetFiles lists only files directly in Cache/Eox, and none may be left there after
            // the refused fetch.
            Assert.Empty(Directory.GetFiles(Path.Combine(dataPath, "Cache", "Eox")));

            // A group named ../evil would make its part file land in the folder above model.
            var model = Write(Path.Combine(new TempFolder().Path, "model"), "model.obj", "g ../evil\nv 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\n");
            Assert.Throws<IOException>(() => new ObjConvertService().ConvertObjToEox(model));
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(model)), "evil.obj")));
        }
    }
}
