using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace ArcadeTowerDefense.Input {
    /// <summary>
    /// Keeps the active control scheme, with earlier ones stacked beneath it so they can be
    /// restored.
    /// </summary>
    public class ControlSchemeManagerComponent : GameComponent, IControlSchemeManager {
        /// <summary>
        /// The control states.
        /// </summary>
        private Stack<IControlScheme> schemes;

        private IControlScheme currentControlScheme;

        /// <summary>
        /// Creates a new instance of the <see cref="ControlSchemeManagerComponent"/> class.
        /// </summary>
        public ControlSchemeManagerComponent(Game game)
            : base(game) {
            schemes = new Stack<IControlScheme>();
        }

        /// <summary>
        /// Removes the current IControlScheme from the stack, making it inactive.
        /// </summary>
        public void Pop() {
            // Once the stack is empty, Pop leaves no active scheme and Update does nothing.
            currentControlScheme = null;
            if (schemes.Count > 0) {
                currentControlScheme = schemes.Pop();
            }
        }

        /// <summary>
        /// Pushes the specified ControlScheme onto the stack.
        /// </summary>
        public void Push(IControlScheme controlScheme) {
            // The previous current scheme is pushed even when null, so popping back can restore
            // "no scheme".
            schemes.Push(currentControlScheme);
            currentControlScheme = controlScheme;
        }

        /// <summary>
        /// Updates the component.
        /// </summary>
        public override void Update(GameTime gameTime) {
            if (currentControlScheme != null) {
                currentControlScheme.Update();
            }
        }
    }
}
