/*
 * End-to-end xUnit tests that drive the app through a World session by taps, console commands and
 * deep links, then inspect the model that lands under the scene's Generic object. They cover EOX
 * scenes and OBJ files, configuration menus that restyle parts, link schemes, reloading after a
 * failure, and centring of models far from the origin. Model loads are asynchronous, so each check
 * comes after session.Wait, World.Await or a completion callback. The one test that swaps in its
 * own file server restores World.Server before it ends.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.CircleMenu.MenuItems.Actions;
using dorrono.unity.CircleMenu.MenuItems;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ArticleTests
    {
        /// <summary>
        /// Flattens every MeshRenderer under the model into "objectName:materialName" in
        /// GetComponentsInChildren order, so one array assertion checks both hierarchy order and
        /// material, for example "top:wood" then "leg:steel".
        /// </summary>
        private static string[] Parts(GameObject model)
        {
            return model.GetComponentsInChildren<MeshRenderer>().Select(r => r.gameObject.name + ":" + r.material.name).ToArray();
        }

        [Fact]
        public void AnEoxArticleLoadsItsPartsScaledToFitAndItsConfigurationAsTheNextLevel()
        {
            var session = World.WithTable();
            var model = session.Scene.GenericController.GenericObject;
            Assert.Equal("table.eox", model.name);
            Assert.Same(session.Scene.Generic.transform, model.transform.parent);
            Assert.Equal(new[] { "top:wood", "leg:steel" }, Parts(model));
            // Only a range is fixed: the table must be scaled up from its file units, so any
            // factor strictly between 1 and 1000 passes.
            var scale = model.transform.localScale.x;
            Assert.True(scale > 1 && scale < 1000, "scale " + scale);
            // The left menu is hidden after the load, yet its selected item is still the article,
            // with its configuration already fetched as one "Material" sub-item.
            Assert.False(session.Scene.LeftMenu.activeSelf);
            var article = (IMenuItem)session.Scene.LeftMenu.Menu().Menu.SelectedItem;
            Assert.Equal(ESubItemsStatus.Loaded, article.SubItemsStatus);
            Assert.Equal(new[] { "Material" }, article.SubItems.Select(i => i.Name));
        }

        [Fact]
        public void AnObjArticleLoadsWithItsMtlAndTexture()
        {
            var session = World.NewSession();
            // Each tap goes one level deeper, so the chair loads as if picked from the catalog;
            // the OBJ brings its MTL, whose material and _MainTex texture are both named "fabric".
            session.Tap("Catalog", "Furniture", "Chair");
            var model = session.Scene.GenericController.GenericObject;
            Assert.Equal("chair", model.name);
            var renderer = model.GetComponentInChildren<MeshRenderer>();
            Assert.Equal("fabric", renderer.material.name);
            Assert.Equal("fabric", renderer.material.GetTexture("_MainTex").name);
            Assert.True(renderer.GetComponent<MeshFilter>().mesh.vertexCount > 0);
        }

        [Fact]
        public void AConfigurationValueGivesEveryPartOfItsClassTheValuesMaterial()
        {
            var session = World.WithTable();
            // Before the tap the top is wood and the leg steel; choosing Steel changes both,
            // because both parts carry the configured class.
            session.Tap("Catalog", "Material");
            Assert.Equal(new[] { "Wood", "Steel" }, session.Ring(session.Scene.LeftMenu));
            session.Tap("Steel");
            Assert.Equal(new[] { "top:steel", "leg:steel" }, Parts(session.Scene.GenericController.GenericObject));
        }

        [Fact]
        public void ADeepLinkLoadsItsModel()
        {
            var session = World.NewSession();
            // The dorrono3d scheme becomes http in the intent text, and the load is asynchronous,
            // hence the Wait before the model is checked.
            session.Execute("link dorrono3d://data.catalog-host.example/demo/models/table/table.eox");
            session.Wait();
            Assert.Equal("http://data.catalog-host.example/demo/models/table/table.eox", session.Scene.IntentController.Text.text);
            Assert.Equal("table.eox", session.Scene.GenericController.GenericObject.name);
        }

        [Fact]
        public void ALinkLoadsAgainAfterAFailedOneAndOfTwoQuickLinksOnlyTheLastStays()
        {
            var session = World.NewSession();
            // The middle link names a model the server lacks, so this checks that a failed load
            // leaves the controller able to load the third link.
            const string models = "dorrono3d://data.catalog-host.example/demo/models/";
            foreach (var link in new[] { "table/table.eox", "none/none.obj", "table/table.eox" })
            {
                session.Execute("link " + models + link);
                session.Wait();
            }
            Assert.Equal("table.eox", session.Scene.GenericController.GenericObject.name);

            // The two loads are started without waiting in between. Generic's child count must
            // stay 2, so a leftover chair added as an extra child would fail the test.
            session.Scene.IntentController.Load(models + "chair/chair.obj");
            session.Scene.IntentController.Load(models + "lamp/lamp.obj");
            session.Wait();
            Assert.Equal("lamp", session.Scene.GenericController.GenericObject.name);
            Assert.Equal(2, session.Scene.Generic.transform.childCount);
        }

        [Fact]
        public void ModelsAwayFromTheOriginAreCentredAndBrokenModelsReportTheirError()
        {
            // far.obj is a triangle spanning x 10..12 and z 10..12, well away from the origin.
            // broken.obj has a two-coordinate vertex and a face that repeats vertex 1. part.obj is
            // a millimetre-sized triangle.
            var folder = new TempFolder().Path;
            void Write(string name, string text) => File.WriteAllText(Path.Combine(folder, name), text);
            Write("m.mtl", "newmtl red\nKd 1 0 0\n");
            Write("far.obj", "mtllib m.mtl\nv 10 0 10\nv 12 0 10\nv 10 1 12\nusemtl red\nf 1 2 3\n");
            Write("broken.obj", "mtllib m.mtl\nv 10 0\nf 1 1 1\n");
            Write("part.obj", "v 0 0 0\nv 0.002 0 0\nv 0 0.001 0.002\nf 1 2 3\n");
            // Template for the three EOX files: {0} takes an optional position element and {1} the
            // material ID. Only "red" is defined, so gold.eox refers to an undefined material and
            // broken.eox has no position.
            var eox = "<eoxScene><mtlMaterial type=\"MTL\" ID=\"red\" name=\"Red\" Ka=\"0 0 0\" Kd=\"1 0 0\" Ks=\"0 0 0\"/>" +
                "<eoxObject ID=\"far\">{0}<rotation X=\"0\" Y=\"0\" Z=\"0\" W=\"1\"/><material ID=\"{1}\" matClass=\"Body\"/>" +
                "<geometry path=\"part.obj\"/></eoxObject></eoxScene>";
            var position = "<position X=\"0.01\" Y=\"0\" Z=\"0.01\"/>";
            Write("far.eox", string.Format(eox, position, "red"));
            Write("broken.eox", string.Format(eox, "", "red"));
            Write("gold.eox", string.Format(eox, position, "gold"));
            var session = World.NewSession();
            var server = World.ServeFrom(folder);
            // Starts a load through GenericController with a callback and blocks in World.Await
            // until it fires. It returns the callback's exception, null on success; the file name
            // is the message if the wait times out.
            Exception Load(string name)
            {
                Exception error = null;
                var done = false;
                session.Scene.GenericController.Load(World.Demo + name, (ex, loaded) => { error = ex; done = true; });
                Assert.True(World.Await(() => done), name);
                return error;
            }

            foreach (var name in new[] { "far.obj", "far.eox" })
            {
                Assert.Null(Load(name));
                // Centring is checked on x and z only, to two decimals, against the Generic
                // object's position; y is left free.
                var centre = session.Scene.GenericController.GenericObject.GetComponentInChildren<Renderer>().bounds.center;
                Assert.Equal(session.Scene.Generic.transform.position.x, centre.x, 2);
                Assert.Equal(session.Scene.Generic.transform.position.z, centre.z, 2);
            }
            foreach (var name in new[] { "broken.obj", "broken.eox", "gold.eox" })
            {
                Assert.NotNull(Load(name));
            }
            // Runs one frame and stops the folder server, then reads World.Server as the other
            // tests do after swapping servers. No root object named ".eox" may remain after the
            // three failed loads.
            session.Execute("frames 1");
            server.Stop();
            _ = World.Server;
            Assert.DoesNotContain(Host.RootObjects, o => o.name.EndsWith(".eox"));
        }

        [Fact]
        public void DeepLinkSchemesMapToWebSchemes()
        {
            var session = World.NewSession();
            // Each mapping keeps host and path and changes only the scheme: imosviewer and
            // dorrono3d give http, and the http- and https- prefixed forms give their web scheme.
            // The text is checked with no wait.
            var links = new[]
            {
                ("imosviewer://h/a.obj", "http://h/a.obj"),
                ("http-dorrono3d://h/b.obj", "http://h/b.obj"),
                ("https-dorrono3d://h/c.obj", "https://h/c.obj"),
                ("dorrono3d://h/d.obj", "http://h/d.obj"),
            };
            foreach (var (link, url) in links)
            {
                session.Scene.IntentController.Load(link);
                Assert.Equal(url, session.Scene.IntentController.Text.text);
            }
        }

        [Fact]
        public void ExplodeAndSettingsItemsExplodeTheModelAndShowTheSettings()
        {
            var session = World.WithTable();
            var top = session.Scene.GenericController.GenericObject.transform.GetChild(0);
            var before = top.position;
            // Both actions are called directly with null arguments. Explode multiplies world
            // positions by 1.6, so (1, 0, 2) would become (1.6, 0, 3.2); comparing ToString output
            // matches at Vector3's printed precision only.
            new ExplodeMenuItem().Action(null, null);
            Assert.Equal((before * 1.6f).ToString(), top.position.ToString());
            new SettingsMenuItem().Action(null, null);
            Assert.True(session.Scene.SettingsPanel.activeSelf);
        }

        [Fact]
        public void EachPartsExampleClassHoldsItsRenderer()
        {
            var session = World.WithTable();
            foreach (var renderer in session.Scene.GenericController.GenericObject.GetComponentsInChildren<MeshRenderer>())
            {
                // Each part's ExampleClass must point its rend field at that part's own renderer,
                // not at another part's.
                Assert.Same(renderer, renderer.GetComponent<dorrono.unity.Lib.ExampleClass>().rend);
            }
        }
    }
}
