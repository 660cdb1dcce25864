/*
 * Sets up a path node entity with a large collision radius and a 256x256 sprite frame.
 */
using Microsoft.Xna.Framework;

namespace ArcadeTowerDefense.Entities {
    /// <summary>
    /// A large collision circle for path points.
    /// </summary>
    public class EntityPathNode : Entity {
        public EntityPathNode(GameState state)
            : base(state) {
            // A radius of 100: two nodes collide under 200 px apart.
            RadiusSquared = 100F * 100F;
            FrameInformation = new Rectangle(506, 193, 256, 256);

            // The base constructor has already run Reset with the default 64x64 frame, so the
            // rotation origin is set again to the centre of the 256 frame.
            RotationOrigin = new Vector2(128, 128);
            RenderScale = 0F;
            RenderColor = Color.White;
        }
    }
}
