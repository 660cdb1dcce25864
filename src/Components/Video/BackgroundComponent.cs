/*
 * Draws a scrolling space backdrop from one sprite sheet: nebulae at fixed starting spots plus
 * four layers of randomly scattered stars. LoadContent creates the SpriteBatch and fills the star
 * lists. Update shifts every layer against the change in CameraTransform's translation, and Draw
 * renders all layers through that same transform. Each layer uses a slightly different shift
 * factor, so the layers drift at slightly different speeds on screen. Positions are stored as
 * world coordinates and change in place, so each frame's shift adds to the last.
 */
using System;
using System.Collections.Generic;
using ArcadeTowerDefense;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace ArcadeTowerDefense.Components.Video
{
    public class BackgroundComponent : DrawableGameComponent
    {
        private Vector2 previousCameraTranslation;
        private SpriteBatch spriteBatch;
        private Texture2D spriteSheet;
        private Random random;

        /// <summary>
        /// Regions of the sprite sheet: the nebula is 195 pixels square, the first two star kinds
        /// are 32 pixels and the last two are 16, and all are drawn at half scale.
        /// </summary>
        private Rectangle nebulaTextureSourceRectangle = new Rectangle( 1236, 5, 195, 195 );
        private Rectangle star1TextureSourceRectangle = new Rectangle( 1341, 215, 32, 32  );
        private Rectangle star2TextureSourceRectangle = new Rectangle( 1307, 215, 32, 32  );
        private Rectangle star3TextureSourceRectangle = new Rectangle( 1286, 223, 16, 16 );
        private Rectangle star4TextureSourceRectangle = new Rectangle( 1264, 223, 16, 16 );

        /// <summary>
        /// Unlike the stars, the nebula starting positions are fixed rather than random, and they
        /// shift with the same factor as the first star layer.
        /// </summary>
        private List<Vector2> nebulaPositions = new List<Vector2>()
                                                   {
                                                       new Vector2( 175, 15 ),
                                                       new Vector2(600, 300),
                                                       new Vector2(15, 495),
                                                       new Vector2(945,15)
                                                   };

        private List<Vector2> star1Positions = new List<Vector2>();
        private List<Vector2> star2Positions = new List<Vector2>();
        private List<Vector2> star3Positions = new List<Vector2>();
        private List<Vector2> star4Positions = new List<Vector2>();

        /// <summary>
        /// Update reads its translation to compute the layer shift, and Draw passes the whole
        /// matrix to SpriteBatch.Begin, so it moves every sprite.
        /// </summary>
        public Matrix CameraTransform = Matrix.Identity;
        /// <summary>
        /// When true, Update changes neither the positions nor the stored previous translation, so
        /// on resuming, all camera movement made during the pause is applied in one step.
        /// </summary>
        public bool PauseAnimation = false;

        public BackgroundComponent( Game game, Texture2D spriteSheet )
            : base( game )
        {
            random = new Random();
            this.spriteSheet = spriteSheet;
        }

        protected override void LoadContent()
        {
            base.LoadContent();
            spriteBatch = new SpriteBatch( GraphicsDevice );

            // Random.Next excludes its upper bound, so there are 10 to 149 first-layer stars. For
            // each of them there are 4 to 15 second-layer, 0 to 31 third-layer and 0 to 63
            // fourth-layer stars. Every star lands between minus two and plus two viewport sizes
            // on each axis, as measured at load time.
            for ( int i = 0, count = random.Next( 10, 150 ); i < count; i++ )
            {
                Vector2 star1 = new Vector2( random.Next( -GraphicsDevice.Viewport.Width * 2, GraphicsDevice.Viewport.Width * 2 ), random.Next( -GraphicsDevice.Viewport.Height * 2, GraphicsDevice.Viewport.Height * 2 ) );
                star1Positions.Add( star1 );

                for ( int j = 0, count2 = random.Next( 4, 16 ); j < count2; j++ )
                {
                    Vector2 star2 = new Vector2( random.Next( -GraphicsDevice.Viewport.Width * 2, GraphicsDevice.Viewport.Width * 2 ), random.Next( -GraphicsDevice.Viewport.Height * 2, GraphicsDevice.Viewport.Height * 2 ) );
                    star2Positions.Add( star2 );
                }

                for ( int zj = 0, count3 = random.Next( 0, 32 ); zj < count3; zj++ )
                {
                    Vector2 star3 = new Vector2( random.Next( -GraphicsDevice.Viewport.Width * 2, GraphicsDevice.Viewport.Width * 2 ), random.Next( -GraphicsDevice.Viewport.Height * 2, GraphicsDevice.Viewport.Height * 2 ) );
                    star3Positions.Add( star3 );
                }

                for ( int kj = 0, count4 = random.Next( 0, 64 ); kj < count4; kj++ )
                {
                    Vector2 star4 = new Vector2( random.Next( -GraphicsDevice.Viewport.Width * 2, GraphicsDevice.Viewport.Width * 2 ), random.Next( -GraphicsDevice.Viewport.Height * 2, GraphicsDevice.Viewport.Height * 2 ) );
                    star4Positions.Add( star4 );
                }
            }
        }

        public override void Update( GameTime gameTime )
        {
            if ( PauseAnimation == false )
            // move all the stars
            {
                // used to keep the stars easing.
                var currentCameraTranslation = new Vector2( CameraTransform.Translation.X, CameraTransform.Translation.Y );
                // reverse the motion, slow it down, and retain a historical camera-translation for slowing in future frames.
                var motion = previousCameraTranslation - currentCameraTranslation;
                // Motion is the reverse of this frame's change in camera translation, scaled by
                // 0.75. Example: a translation moving from (0,0) to (-10,0) gives (7.5,0). For a
                // pure translation the camera moves things -10 on screen, so nebulae and
                // first-layer stars end up moving about -2.49 and fourth-layer stars about -2.31.
                motion *= 0.75f;

                // This starts at zero, so on the first unpaused update a camera that is already
                // offset moves every layer by 0.75 times its whole offset at once.
                previousCameraTranslation = currentCameraTranslation;


                for ( int nps = 0; nps < nebulaPositions.Count; nps++ )
                {
                    nebulaPositions[nps] = nebulaPositions[nps] + motion * 1.00125f;
                }

                for ( int i = 0; i < star1Positions.Count; i++ )
                {
                    star1Positions[i] = star1Positions[i] + motion * 1.00125f;
                }

                for ( int j = 0; j < star2Positions.Count; j++ )
                {
                    star2Positions[j] = star2Positions[j] + motion * 1.005f;
                }

                for ( int zj = 0; zj < star3Positions.Count; zj++ )
                {
                    star3Positions[zj] = star3Positions[zj] + motion * 1.01f;
                }

                for ( int kj = 0; kj < star4Positions.Count; kj++ )
                {
                    // The largest factor gives the fourth layer the smallest net drift on screen
                    // of all the layers.
                    star4Positions[kj] = star4Positions[kj] + motion * 1.025f;
                }

            }
        }

        public override void Draw( GameTime gameTime )
        {
            // Sprites are drawn in the order given, so the order of these loops is what sets the
            // visual stacking.
            spriteBatch.Begin( SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.Default, null, null, CameraTransform );

            for ( int nps = 0; nps < nebulaPositions.Count; nps++ )
            {
                // Every sprite is tinted silver and drawn at half scale from its top-left corner;
                // the layer depth argument has no effect under Deferred sorting.
                spriteBatch.Draw( spriteSheet, nebulaPositions[nps], nebulaTextureSourceRectangle, Color.Silver, 0f, Vector2.Zero, .5f, SpriteEffects.None, 0.0f );
            }

            for ( int s4 = 0; s4 < star4Positions.Count; s4++ )
            {
                spriteBatch.Draw( spriteSheet, star4Positions[s4], star4TextureSourceRectangle, Color.Silver, 0f, Vector2.Zero, .5f, SpriteEffects.None, 0.0f );
            }

            for ( int s3 = 0; s3 < star3Positions.Count; s3++ )
            {
                spriteBatch.Draw( spriteSheet, star3Positions[s3], star3TextureSourceRectangle, Color.Silver, 0f, Vector2.Zero, .5f, SpriteEffects.None, 0.0f );
            }

            for ( int s2 = 0; s2 < star2Positions.Count; s2++ )
            {
                spriteBatch.Draw( spriteSheet, star2Positions[s2], star2TextureSourceRectangle, Color.Silver, 0f, Vector2.Zero, .5f, SpriteEffects.None, 0.0f );
            }

            for ( int s1 = 0; s1 < star1Positions.Count; s1++ )
            {
                // Because they are drawn last, the 32-pixel first-layer stars sit on top of
                // everything else this component draws.
                spriteBatch.Draw( spriteSheet, star1Positions[s1], star1TextureSourceRectangle, Color.Silver, 0f, Vector2.Zero, .5f, SpriteEffects.None, 0.0f );
            }

            spriteBatch.End();
        }
    }
}
