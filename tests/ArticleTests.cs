using System.Linq;
using Assets.Scripts.CircleMenu.MenuItems.Actions;
using dorrono.unity.CircleMenu.MenuItems;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ArticleTests
    {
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
            var scale = model.transform.localScale.x;
            Assert.True(scale > 1 && scale < 1000, "scale " + scale);
            Assert.False(session.Scene.LeftMenu.activeSelf);
            var article = (IMenuItem)session.Scene.LeftMenu.Menu().Menu.SelectedItem;
            Assert.Equal(ESubItemsStatus.Loaded, article.SubItemsStatus);
            Assert.Equal(new[] { "Material" }, article.SubItems.Select(i => i.Name));
        }

        [Fact]
        public void AnObjArticleLoadsWithItsMtlAndTexture()
        {
            var session = World.NewSession();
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
            session.Tap("Catalog", "Material");
            Assert.Equal(new[] { "Wood", "Steel" }, session.Ring(session.Scene.LeftMenu));
            session.Tap("Steel");
            Assert.Equal(new[] { "top:steel", "leg:steel" }, Parts(session.Scene.GenericController.GenericObject));
        }

        [Fact]
        public void ADeepLinkLoadsItsModel()
        {
            var session = World.NewSession();
            session.Execute("link dorrono3d://data.catalog-host.example/demo/models/table/table.eox");
            session.Wait();
            Assert.Equal("http://data.catalog-host.example/demo/models/table/table.eox", session.Scene.IntentController.Text.text);
            Assert.Equal("table.eox", session.Scene.GenericController.GenericObject.name);
        }

        [Fact]
        public void DeepLinkSchemesMapToWebSchemes()
        {
            var session = World.NewSession();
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
                Assert.Same(renderer, renderer.GetComponent<dorrono.unity.Lib.ExampleClass>().rend);
            }
        }
    }
}
