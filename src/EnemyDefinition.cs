/*
 * Plain bag of public fields describing an enemy type, with Health and AccelerationRate taken from
 * constants on Entities.Enemy. Fields without an initializer start at zero or null, such as
 * ChanceToFire 0, FireType Standard and SpriteInformation null.
 */
using ArcadeTowerDefense.Components.Video;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace ArcadeTowerDefense
{
    public class EnemyDefinition
    {
        public float Health = Entities.Enemy.DefaultHealth;
        public int BudgetValue = 1;
        public float AccelerationRate = Entities.Enemy.DefaultSpeedModifier;
        public float KnockbackFactor;
        public float DamageToBase = 1f;
        public float ChanceToFire;
        public FirePattern FireType;
        public Rectangle SourceRectangle;
        public float DecelerationRate;
        public float RenderScale = 1f;
        public float ChanceToDropMoney;
        public float ChanceToDropPowerup;
        public float ChanceToPursuePlayer;
        /// <summary>
        /// Squared distance, so 500 corresponds to a hit radius of about 22.4 units.
        /// </summary>
        public float HitRadiusSquared = 500f;
        public Vector2 RotationOrigin = new Vector2();
        public float BulletSpeedModifier = 10f;
        public int BulletPoolSize = 5;
        public int PointValue = 10;
        /// <summary>
        /// Minimum gap between shots, 480 milliseconds by default.
        /// </summary>
        public TimeSpan CannonCooldown = TimeSpan.FromMilliseconds(480);
        public AnimatedSprite SpriteInformation;
        /// <summary>
        /// A new SpriteEffects is the zero value, SpriteEffects.None, so sprites are not flipped.
        /// </summary>
        public SpriteEffects SpriteEffects = new SpriteEffects();
        public AnimationType AnimationType = AnimationType.Static;
    }
}
