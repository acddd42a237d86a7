/*
 * Tests of the circle menus: browsing the catalog ring level by level and stepping back, the
 * network-error message box, MenuItemDispatcher run directly on hand-built menus, and ring
 * geometry. The geometry test reads the controller's private _rotation field by reflection to
 * check the rotation limits.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Assets.Scripts.CircleMenu.MenuItems.Actions;
using dorrono.unity.CircleMenu;
using dorrono.unity.CircleMenu.Dispatcher;
using dorrono.unity.CircleMenu.MenuItems;
using dorrono.unity.Locales;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class CatalogMenuTests
    {
        [Fact]
        public void LeftMenuBrowsesTheCatalogAndStepsBack()
        {
            var session = World.NewSession();
            var left = session.Scene.LeftMenu;
            session.Tap("Catalog");
            Assert.Equal(new[] { "Furniture", "Lighting" }, session.Ring(left));
            // Every item's Image must be an existing local file, so images are fetched to disk
            // before the ring is shown.
            Assert.All(left.Menu().Menu.GetMenuItems(), item => Assert.True(File.Exists(item.Image)));
            session.Tap("Furniture");
            Assert.Equal(new[] { "Chairs", "Chair", "Table" }, session.Ring(left));
            session.Tap("Chairs");
            Assert.Equal(new[] { "Armchair" }, session.Ring(left));
            // Each close steps back one level; a close at the top level hides the left menu.
            session.Tap("close");
            Assert.Equal(new[] { "Chairs", "Chair", "Table" }, session.Ring(left));
            session.Tap("close");
            Assert.Equal(new[] { "Furniture", "Lighting" }, session.Ring(left));
            session.Tap("close");
            Assert.False(left.activeSelf);
        }

        [Fact]
        public void AFailedCatalogRequestShowsTheNetworkErrorMessageBox()
        {
            var session = World.NewSession();
            using var empty = new TempFolder();
            // A server over an empty folder makes the catalog request fail, which opens the
            // localized network-error box and leaves the left menu hidden.
            var server = World.ServeFrom(empty.Path);
            session.Tap("Catalog");
            server.Stop();
            Assert.True(session.Scene.MessagePanel.activeSelf);
            Assert.Equal(I18n.__("ErrorNetworkMsgBoxBody"), session.Scene.MessagePanelController.BodyText.text);
            Assert.False(session.Scene.LeftMenu.activeSelf);

            session.Tap("OK");
            // Running the catalogs action by hand must give the same result, an Error sub-item
            // status and the message box shown again; it is polled because the request is
            // asynchronous.
            var catalogs = new CatalogsMenuItem();
            catalogs.Action(null, null);
            Assert.True(World.Await(() => catalogs.SubItemsStatus == ESubItemsStatus.Error && session.Scene.MessagePanel.activeSelf));
        }

        [Fact]
        public void DispatcherEntersContainersStepsBackOnASecondTapAndClosesOnActions()
        {
            // Host.Reset clears the scene, so only the hand-built panel and menu exist. A
            // container is selected on its first tap and deselected on its second. A container
            // with an empty list is not selected and keeps the panel open. An action item such as
            // Impressum closes the panel.
            Host.Reset();
            var panel = new GameObject("Panel");
            var dispatcher = new MenuItemDispatcher();
            var child = new MenuItem { Name = "child" };
            var container = new MenuItem { Name = "container", SubItems = new List<IMenuItem> { child } };
            var empty = new MenuItem { Name = "empty", SubItems = new List<IMenuItem>() };
            var menu = new Menu { SubItems = new List<IMenuItem> { container, empty } };

            dispatcher.Dispatch(container, menu, panel);
            Assert.Same(container, menu.SelectedItem);
            dispatcher.Dispatch(container, menu, panel);
            Assert.Null(menu.SelectedItem);
            dispatcher.Dispatch(empty, menu, panel);
            Assert.Null(menu.SelectedItem);
            Assert.True(panel.activeSelf);
            dispatcher.Dispatch(new ImpressumMenuItem(), menu, panel);
            Assert.False(panel.activeSelf);
        }

        [Fact]
        public void RingButtonsAreCappedAtAThirdOfTheRadiusAndTheRotationStopsAtItsEnds()
        {
            var session = World.NewSession();
            session.Tap("Menu");
            var right = session.Scene.RightMenu;
            var share = right.Menu().Menu.GetMenuItems()[0].GameObject;
            // The radius is 320/3 ≈ 106.67, so the expected button width is 2·sin(π/4)·106.67 ≈
            // 150.85, checked to three decimals.
            var radius = 320f / 3;
            Assert.Equal(2 * Mathf.Sin(0.25f * Mathf.PI) * radius, share.GetComponent<RectTransform>().sizeDelta.x, 3);

            var rotation = typeof(CircleMenuController).GetField("_rotation", BindingFlags.NonPublic | BindingFlags.Instance);
            // min = π − (2π/6)·5 = −2π/3 ≈ −2.094, and soft = 0.1π ≈ 0.314. A +100 drag first
            // overshoots to min − soft ≈ −2.409 and is pulled back to min after one frame. A −200
            // drag ends at the other limit, 0.
            var min = Mathf.PI - 2 * Mathf.PI / 6 * 5;
            var soft = Mathf.PI * 0.1f;
            session.Drag(right, 0, 100);
            Assert.Equal(min - soft, (float)rotation.GetValue(right.Menu()), 3);
            Host.RunFrame();
            Assert.Equal(min, (float)rotation.GetValue(right.Menu()), 3);
            session.Drag(right, 0, -200);
            Host.RunFrame();
            Assert.Equal(0f, (float)rotation.GetValue(right.Menu()), 3);
        }
    }
}
