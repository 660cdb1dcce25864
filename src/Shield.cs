/*
 * Entity that follows its owner every Update and reflects bullets from other owners back, unless a
 * turret fired them.
 */
using Microsoft.Xna.Framework;
using ArcadeTowerDefense.Entities;

namespace ArcadeTowerDefense
{
    public class Shield : Entity
    {
        public Shield(GameState gameState)
            : base(gameState)
        {
            // 10000 is 100 squared, giving a collision radius of 100 around the 256-pixel frame's
            // centre (128,128).
            this.RadiusSquared = 10000;
            this.FrameInformation = new Rectangle(506, 193, 256, 256);
            this.RotationOrigin = new Vector2(128, 128);
        }

        Vector2 previousPosition;

        public override void Update(GameTime gameTime, GameState gameState)
        {
            previousPosition = this.Position;
            this.Position = this.Owner.Position;
        }

        public void Bounce(Entity e)
        {
            e.Velocity = -e.Velocity;
            e.Direction = -e.Direction;
            // Taking ownership makes the owner check in HandleCollision fail afterwards, so the
            // same bullet is not bounced and multiplied again.
            e.Owner = this.Owner;

            (e as Bullet).Damage *= 10;
        }

        public override void HandleCollision(Entity e)
        {
            if (e is Bullet && e.Owner != this.Owner && !(e.Owner is Turret))
            {
                this.Bounce(e);
            }
        }
    }
}
