/*
 * Holds the entity paths to visualize, along with texture settings and a camera transform, and
 * creates its SpriteBatch in LoadContent. Assigning Paths, which the constructor does with an
 * empty list, stores the list and then calls Initialize.
 */
using System.Collections.Generic;
using ArcadeTowerDefense.Entities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ArcadeTowerDefense.Components.Video
{
    public class PathVisualizerComponent : DrawableGameComponent, IPathVisualizer
    {
        private SpriteBatch spriteBatch;
        private Texture2D spriteSheet;
        private List<Vector2> pathTexturePositions;
        private List<Vector2> nodeTexturePositions;
        private List<EntityPath> pathBackingField;

        private Rectangle srcRect = new Rectangle( 506, 193, 256, 256 );
        private Color color = Color.White;
        private Color nodeTextureColor = Color.White;
        /// <summary>
        /// At 0.15 scale the 256-pixel source region above appears about 38 pixels wide.
        /// </summary>
        private float pathTextureScale = .15f;
        /// <summary>
        /// Indicates the resolution to use when calculating the static texture positions
        /// </summary>
        private float pathResolution = 3;

        public Matrix CameraTransform = Matrix.Identity;

        public List<EntityPath> Paths
        {
            get { return pathBackingField; }
            set
            {
                pathBackingField = value;
                Initialize();
            }
        }

        public PathVisualizerComponent( Game game, Texture2D spriteSheet )
            : base( game )
        {
            pathTexturePositions = new List<Vector2>();
            nodeTexturePositions = new List<Vector2>();
            this.Paths = new List<EntityPath>();
            this.spriteSheet = spriteSheet;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch( GraphicsDevice );
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Draw( GameTime gameTime )
        {

        }

        /// <summary>
        /// Compares squared distance, so no square root is needed. The test is strict: with a at
        /// (3,4), b at the origin and radiusSquared 25 the result is false, and with 26 it is true.
        /// </summary>
        private static bool CollidesWith( Vector2 a, Vector2 b, int radiusSquared )
        {
            var l1 = a - b;
            return l1.LengthSquared() < radiusSquared;
        }
    }
}
