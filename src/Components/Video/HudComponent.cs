/*
 * Draws one line of text along the top of the screen: the player's score, the multiplier just to
 * its right, and the high score against the right edge, all at half size. Nothing is updated or
 * drawn until GameState is assigned, because every value comes from it.
 */
using ArcadeTowerDefense.Extensions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ArcadeTowerDefense.Components.Video
{
    public class HudComponent : DrawableGameComponent, IHudComponent
    {
        private GameState gameState;
        private Texture2D hudTexture;
        private SpriteBatch spriteBatch;
        private SpriteFont spriteFont;
        private Vector2 healthBarStartingPosition;
        private bool wasGamestateDamaged;
        private float previousLevelHealth;

        private Rectangle srcMoneyIcon = new Rectangle( 832, 1, 53, 53 );
        private Rectangle srcMissileTurretIcon = new Rectangle( 7, 408, 49, 49 );
        private Rectangle srcTurretIcon = new Rectangle( 65, 408, 49, 49 );
        private Rectangle healthBarSliceDimensions = new Rectangle( 0, 0, 16, 48 );
        private Rectangle marginDimensions = new Rectangle( 0, 0, 50, 50 );

        private Color healthBarRenderColor = Color.White;

        private float scale = 0.5f;

        public Vector2 ScorePosition;
        public Vector2 MoneyPosition;
        public Vector2 MultiplierPosition;
        public Vector2 WavePosition;
        public Vector2 LevelHealthPosition;
        public Vector2 TurretIconPosition;
        public Vector2 MissileTurretIconPosition;
        public Vector2 HealthBarPosition;

        public HudComponent( Game game, Texture2D spriteSheet )
            : base( game )
        {
            hudTexture = spriteSheet;
        }

        #region Properties

        public GameState GameState { get { return gameState; } set { gameState = value; } }
        #endregion

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch( GraphicsDevice );
            // The font is loaded through the game's content manager under the asset name ATDFont,
            // and every DrawString call in Draw uses it.
            spriteFont = Game.Content.Load<SpriteFont>( "ATDFont" );
        }

        #region Update / Draw

        public override void Update( GameTime gameTime )
        {
            if ( gameState == null )
            {
                return;
            }
            // On every update the money position is placed one margin, 50 by 50 pixels, from the
            // top-left corner.
            MoneyPosition = new Vector2( marginDimensions.Width,  marginDimensions.Height );
        }

        public override void Draw( GameTime gameTime )
        {
            if( gameState == null )
            {
                return;
            }

            spriteBatch.Begin();

            var scoreString = "SCORE: " + gameState.Player.Score.ToString();
            spriteBatch.DrawString( spriteFont, scoreString , new Vector2(0, 0) * scale, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0 );

            Vector2 scoreSize = spriteFont.MeasureString( scoreString ) * scale;
            // MeasureString returns the unscaled size, so it is scaled before use. The multiplier
            // starts 50 pixels past the end of the score, so a score measuring 200 pixels puts it
            // at x = 150.
            spriteBatch.DrawString( spriteFont, "X" + gameState.Player.Multiplier.ToString(), new Vector2( scoreSize.X + ( 100 * scale ), 0 ), Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0 );

            var highScoreString = "HIGH SCORE: " + gameState.CurrentHighScore.ToString();
            Vector2 highScoreStringSize = spriteFont.MeasureString( highScoreString ) * scale;
            // The high score is right-aligned against x = 800, not the viewport width: a string
            // measuring 300 pixels is drawn from x = 650.
            spriteBatch.DrawString( spriteFont, highScoreString, new Vector2( 800 - highScoreStringSize.X, 0 ), Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0 );

            spriteBatch.End();
        }
        #endregion
    }
}
