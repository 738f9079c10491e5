/*
 * Finds and removes MenuItem children of a menu or other ItemsControl by their Name, skipping
 * items of any other type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Veldadex.Utils.Extensions {

    public static class ItemsControlExtensions {
        public static IEnumerable<MenuItem> MenuItems(this ItemsControl obj) =>
            obj.Items.OfType<MenuItem>();

        /// <summary>
        /// Returns the first match, so with duplicate names only that one is found; returns null
        /// when no item matches.
        /// </summary>
        public static MenuItem MenuItem(this ItemsControl obj, string name) =>
            obj.Items.OfType<MenuItem>()
            .FirstOrDefault(i => i.Name == name);

        /// <summary>
        /// Removes only the first item with the given name and does nothing when no item matches.
        /// </summary>
        public static void RemoveMenuItem(this ItemsControl obj, string name) {
            var item = obj.MenuItem(name);
            if (item is not null) {
                obj.Items.Remove(item);
            }
        }
    }

}
