/*
 * Checks the tree MenuService builds and the angle helpers of VectorService; the tree test
 * flattens every level with a recursive helper before counting.
 */
using System.Collections.Generic;
using System.Linq;
using dorrono.unity.CircleMenu;
using dorrono.unity.CircleMenu.MenuItems;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MenuServiceTests
    {
        private static IEnumerable<IMenuItem> All(IEnumerable<IMenuItem> items)
        {
            // Depth first: each item is followed by all of its descendants, found by recursing
            // into SubItems, so the sequence covers the whole tree.
            return items.SelectMany(i => new[] { i }.Concat(All(i.SubItems)));
        }

        [Fact]
        public void CreateMenuBuildsFourLevelsOfTenNamedByTheirPath()
        {
            var menu = new MenuService().CreateMenu();

            var item = menu.SubItems[3].SubItems[7].SubItems[1];
            var leaf = item.SubItems[9];

            Assert.Equal(Enumerable.Range(0, 10).Select(i => i.ToString()), menu.SubItems.Select(i => i.Name));
            Assert.Equal("3.7.1", item.Name);
            Assert.Same(menu.SubItems[3].SubItems[7], item.Parent);
            Assert.Equal("3.7.1.9", leaf.Name);
            Assert.Empty(leaf.SubItems);
            // Four levels of ten give 10 + 100 + 1000 + 10000 = 11110 items.
            Assert.Equal(11110, All(menu.SubItems).Count());
        }

        [Fact]
        public void VectorServiceMatchesTheAnglesInItsComments()
        {
            var vectors = new VectorService();
            var right = new Vector2(1, 0);
            var up = new Vector2(0, 1);

            var turned = vectors.Rotate(right, Mathf.PI / 2);

            // Compared to five decimals, since a float rotation by PI / 2 leaves a tiny residue
            // instead of an exact zero.
            Assert.Equal(0f, turned.x, 5);
            Assert.Equal(1f, turned.y, 5);
            Assert.Equal(3 * Mathf.PI / 2, vectors.AlphaDiff(right, up), 5);
            Assert.True(vectors.AngleBetween(Mathf.PI, 0, Mathf.PI / 2));
            Assert.False(vectors.AngleBetween(Mathf.PI / 4, 0, Mathf.PI / 2));
            Assert.False(vectors.AngleBetween(0, 0, Mathf.PI / 2));
        }
    }
}
