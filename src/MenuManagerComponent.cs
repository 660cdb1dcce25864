/*
 * Draws a stack of menus and passes navigation calls to the top one. Push saves the active menu
 * and focuses the first item of the new one. Pop restores the saved menu, or leaves none active.
 * Draw renders the active menu's panel and items, highlighting the focused item.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ArcadeTowerDefense.Input;

namespace ArcadeTowerDefense {
    public class MenuManagerComponent : DrawableGameComponent, IMenuManager {
        private Stack<Menu> menus;

        private Menu activeMenu;
        private Texture2D menuTexture;
        private SpriteBatch spriteBatch;
        private SpriteFont menuFont;

        public Vector2 Offset = new Vector2(440, 150);
        public float MenuItemHeight = 50;

        /// <summary>
        /// Sheet region for the menu panel, drawn at Offset.
        /// </summary>
        private Rectangle srcRect = new Rectangle(834, 71, 382, 370);

        public MenuManagerComponent(Game game, Texture2D spriteSheet)
            : base(game) {
            menus = new Stack<Menu>();
            this.menuTexture = spriteSheet;
        }

        protected override void LoadContent() {
            base.LoadContent();
            menuFont = Game.Content.Load<SpriteFont>("ATDFont");
        }

        public override void Draw(GameTime gameTime) {
            base.Draw(gameTime);

            // When no menu is active, nothing is drawn.
            if (activeMenu != null) {
                spriteBatch.Begin();

                spriteBatch.Draw(
                    menuTexture,
                    Offset,
                    srcRect,
                    Color.White);

                // Item text starts 75 px right of and 10 px below the panel corner. Each later
                // item sits MenuItemHeight lower, so with the defaults the third item is drawn at
                // (515, 260).
                Vector2 position = new Vector2(Offset.X + 75, Offset.Y + 10);
                for (int i = 0; i < activeMenu.MenuItems.Count; i++) {
                    MenuItem item = activeMenu.MenuItems[i];
                    Color color = Color.Gold;

                    // The focused item is drawn white and the others gold.
                    if (item.HasFocus) {
                        color = Color.White;
                    }

                    spriteBatch.DrawString(menuFont, item.Text, position, color);
                    position.Y += MenuItemHeight;
                }

                spriteBatch.End();
            }
        }

        public override void Initialize() {
            base.Initialize();
            // The SpriteBatch is created here, so Draw depends on Initialize having run.
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
        }

        #region IMenuManager

        /// <summary>
        /// Every navigation call does nothing when no menu is active.
        /// </summary>
        public void MoveUp() {
            if (activeMenu != null) {
                activeMenu.MoveUp();
            }
        }

        public void MoveDown() {
            if (activeMenu != null) {
                activeMenu.MoveDown();
            }
        }

        public void Activate() {
            if (activeMenu != null) {
                activeMenu.Activate();
            }
        }

        public void Push(Menu m) {
            if (activeMenu != null) {
                // The previous active menu is saved so that Pop can return to it.
                menus.Push(activeMenu);
            }

            activeMenu = m;
            // On a newly built menu the index is 0, so MoveUp just gives focus to the first item.
            // The menu must have at least one item.
            m.MoveUp();
        }

        /// <summary>
        /// Returns the restored menu, or null once the stack is empty.
        /// </summary>
        public Menu Pop() {
            if (menus.Count > 0) {
                activeMenu = menus.Pop();
            } else {
                activeMenu = null;
            }

            return activeMenu;
        }
        #endregion
    }
}
