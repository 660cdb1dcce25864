using System;
using System.Collections.Generic;

namespace ArcadeTowerDefense {
    /// <summary>
    /// Represents a menu structure.
    /// </summary>
    public class Menu {
        /// <summary>
        /// Gets the menu items that make up the menu.
        /// </summary>
        public List<MenuItem> MenuItems;

        /// <summary>
        /// The active index of the menu.
        /// </summary>
        private int menuItemIndex;

        /// <summary>
        /// Gets the active menu item.
        /// </summary>
        public MenuItem ActiveMenuItem => MenuItems[menuItemIndex];

        /// <summary>
        /// Initializes a new Menu instance.
        /// </summary>
        public Menu() {
            MenuItems = new List<MenuItem>();
        }

        /// <summary>
        /// Highlights the next menu item.
        /// </summary>
        public void MoveDown() {
            // Assumes at least one item; an empty menu throws here. Focus is cleared first so
            // exactly one item holds it after the move.
            MenuItems[menuItemIndex].HasFocus = false;
            // Clamps at the last item rather than wrapping.
            if (MenuItems.Count - 1 > menuItemIndex) {
                ++menuItemIndex;
            }

            MenuItems[menuItemIndex].HasFocus = true;
        }

        /// <summary>
        /// Highlights the previous menu item;
        /// </summary>
        public void MoveUp() {
            MenuItems[menuItemIndex].HasFocus = false;
            // Clamps at the first item rather than wrapping.
            if (menuItemIndex > 0) {
                --menuItemIndex;
            }

            MenuItems[menuItemIndex].HasFocus = true;
        }

        /// <summary>
        /// Activates the selected menu item.
        /// </summary>
        public void Activate() {
            // Throws if the active item has no Action.
            ActiveMenuItem.Action.Invoke();
        }
    }
}
