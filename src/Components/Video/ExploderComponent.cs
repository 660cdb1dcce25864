/*
 * Plays short visual effects on request: explosion sprites with scattered debris, expanding
 * flashes and fading text labels. Each kind lives in its own list, which works as a pool. Explode
 * and its overloads take the first idle entry of a list or append a new one, set it up and start
 * it. Entries are never removed, only marked not playing and later reused. Update advances every
 * entry and stops any that drift beyond a large box around the viewport, and Draw renders the
 * playing ones in two sprite batches, both under CameraTransform.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ArcadeTowerDefense.Extensions;

namespace ArcadeTowerDefense.Components.Video
{
    public class ExploderComponent : DrawableGameComponent, IExploder
    {
        /// <summary>
        /// Pool of explosion and debris sprites; an entry whose IsPlaying is false is free for
        /// GetAvailableSprite to reuse.
        /// </summary>
        List<AnimatedSprite> sprites;
        List<AnimatedText> texts;
        List<Animation> flashes;
        Random random;

        Texture2D spriteSheet;
        SpriteBatch spriteBatch;
        SpriteFont spriteFont;

        /// <summary>
        /// Applied to both sprite batches in Draw, so effect positions are given in the space this
        /// transform maps from; whoever moves a camera must keep it current.
        /// </summary>
        public Matrix CameraTransform = Matrix.Identity;

        private float explosionScale = 1.0f;
        private float flashScale = 1.3f;
        private float debrisScale = 1.0f;

        public ExploderComponent(Game game, Texture2D spriteSheet) : base (game)
        {
            sprites = new List<AnimatedSprite>();
            texts = new List<AnimatedText>();
            flashes = new List<Animation>();
            random = new Random();
            this.spriteSheet = spriteSheet;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            spriteFont = Game.Content.Load<SpriteFont>("SegoeUIMono");
        }

        /// <summary>
        /// Each entry is updated before its IsPlaying check, so one that finishes this frame is not
        /// bounds-tested. An entry still playing but outside the IsOutOfBounds box is stopped,
        /// which returns it to its pool.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            for (int index = 0; index < sprites.Count; index++)
            {
                AnimatedSprite sprite = sprites[index];
                sprite.Update(gameTime);

                if (!sprite.IsPlaying)
                    continue;

                if (IsOutOfBounds(sprite.Position))
                    sprite.IsPlaying = false;
            }

            for (int index = 0; index < texts.Count; index++)
            {
                AnimatedText sprite = texts[index];
                sprite.Update(gameTime);

                if (!sprite.IsPlaying)
                    continue;

                if (IsOutOfBounds(sprite.Position))
                    sprite.IsPlaying = false;
            }

            for (int index = 0; index < flashes.Count; index++)
            {
                var flash = flashes[index];
                flash.Update(gameTime);

                if (!flash.IsPlaying)
                    continue;

                if (IsOutOfBounds(flash.Position))
                    flash.IsPlaying = false;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // An orange tint at 65% alpha, used for every flash.
            Color flashColor = new Color(1, 0.35f, 0f, .65f);

            // Sprites draw with origin zero, so their Position is a top-left corner; Explode has
            // already shifted it by half the scaled frame to centre the effect on the requested
            // point.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, null, null, CameraTransform);
            for (int index = 0; index < sprites.Count; index++)
            {
                AnimatedSprite sprite = sprites[index];

                if (!sprite.IsPlaying)
                    continue;

                spriteBatch.Draw(spriteSheet, sprite.Position, sprite.CurrentFrame, sprite.RenderColor, 0, Vector2.Zero, sprite.RenderScale, SpriteEffects.None, sprite.Depth);
            }
            spriteBatch.End();

            // Texts and flashes build their colours from float alpha without premultiplying, which
            // is why this batch uses NonPremultiplied blending rather than AlphaBlend.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.None, null, null, CameraTransform);
            for (int index = 0; index < texts.Count; index++)
            {
                AnimatedText sprite = texts[index];

                if (!sprite.IsPlaying)
                    continue;

                // Text is drawn at 0.35 scale and centred: a string measuring 100 by 40 becomes 35
                // by 14 and is shifted left 17.5 and up 7.
                float scale = .35f;
                Vector2 size = spriteFont.MeasureString(sprite.Text);
                size = size * scale;
                Vector2 adjusted = new Vector2(sprite.Position.X-(size.X/2),sprite.Position.Y-(size.Y/2));
                // Fraction of the 760 ms lifetime set in GetText; alpha falls linearly from 1 to
                // 0, so at 380 ms the text is half transparent.
                float percentage = (float)(sprite.TimeElapsed.TotalMilliseconds / sprite.AnimationDuration.TotalMilliseconds);
                Color color = new Color(1, 1, 1, 1.0f-percentage);

                spriteBatch.DrawString(spriteFont, sprite.Text, adjusted, color, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
            }

            for (int index = 0; index < flashes.Count; index++)
            {
                var flash = flashes[index];

                if (!flash.IsPlaying)
                    continue;

                // Scale grows linearly from 0.25 to 1.25 over the flash's 340 ms, and the origin
                // sits at the centre of the 256-pixel source so the flash expands in place; at 170
                // ms it is 0.75, about 192 pixels across.
                var modifiedScale = ((float)(flash.TimeElapsed.TotalMilliseconds / flash.AnimationDuration.TotalMilliseconds)) + .25f;
                spriteBatch.Draw(spriteSheet, flash.Position, flash.SourceRectangle, flashColor, 0, new Vector2(flash.SourceRectangle.Width / 2, flash.SourceRectangle.Height / 2), modifiedScale, SpriteEffects.None, 0);
               
            }
            spriteBatch.End();
        }

        /// <summary>
        /// TextOnly shows only the label; any other value plays the full explosion plus the label.
        /// </summary>
        public void Explode(Vector2 position, String text, ExplodeArgs args)
        {
            if (args == ExplodeArgs.TextOnly)
            {
                GetText(position, text);
                return;
            }

            Explode(position, text);
        }
        public void Explode(Vector2 position,String text)
        {
            Explode(position);
            GetText(position, text);
        }

        public void Explode(Vector2 position)
        {
            // Eight 65-pixel frames taken from a 260 by 130 sheet region at 40 ms each, stopping
            // after 360 ms, with no fade or loop.
            AnimatedSprite sprite = GetAvailableSprite(new Rectangle(556, 53, 260, 130), new Rectangle(556, 53, 65, 65), TimeSpan.FromMilliseconds(40), TimeSpan.FromMilliseconds(360), 8, Color.White, false, explosionScale, 1.0f, false);
            GetFlash(position);

            // random.Next(2, 6) is drawn anew at each check, so the loop stops the first time
            // index is not below a fresh value from 2 to 5; at least two and at most five debris
            // pieces spawn.
            for (int index = 0; index < random.Next(2, 6); index++)
            {
                // Debris loops six 24 by 25 frames at a random 32 to 149 ms per frame, fades out
                // and lasts 640 ms.
                AnimatedSprite debris = GetAvailableSprite(new Rectangle(571, 18, 144, 25), new Rectangle(571, 18, 24, 25), TimeSpan.FromMilliseconds(random.Next(32, 150)), TimeSpan.FromMilliseconds(640), 6, Color.White, true, debrisScale, .95f, true);
                debris.Position = new Vector2(position.X - ((debris.FrameDimensions.Width * debrisScale) / 2), position.Y - ((debris.FrameDimensions.Height * debrisScale) / 2));
                debris.Velocity = random.NextVector2() * 6.0f;
            }

            // Position is set after GetAvailableSprite because that call resets the sprite; the
            // offset centres the scaled frame on the requested point.
            sprite.Position = new Vector2(position.X - ((sprite.FrameDimensions.Width * explosionScale) / 2), position.Y - ((sprite.FrameDimensions.Height * explosionScale) / 2));
        }

        /// <summary>
        /// Takes the first idle text entry or appends a new one, then restarts it for 760 ms at the
        /// given position; Draw centres the string on that point.
        /// </summary>
        AnimatedText GetText(Vector2 position, String text)
        {
            AnimatedText textAnimation = null;

            for (int index = 0; index < texts.Count; index++)
            {
                if (texts[index].IsPlaying)
                    continue;

                textAnimation = texts[index];
                break;
            }

            if (textAnimation == null)
            {
                textAnimation = new AnimatedText();
                texts.Add(textAnimation);
            }

            textAnimation.Position = position;
            textAnimation.IsPlaying = true;
            textAnimation.TimeElapsed = TimeSpan.Zero;
            textAnimation.AnimationDuration = TimeSpan.FromMilliseconds(760);
            textAnimation.Text = text;

            return textAnimation;
        }

        Animation GetFlash(Vector2 position)
        {
            Animation flash = null;
            for (int index = 0; index < flashes.Count; index++)
            {
                if (!flashes[index].IsPlaying)
                {
                    flash = flashes[index];
                    break;
                }
            }

            if (flash == null)
            {
                flash = new Animation();
                // The source rectangle is set only when a flash is created, and reused flashes
                // keep it, so every flash draws this same region.
                flash.SourceRectangle = new Rectangle(506, 193, 256, 256);
                flashes.Add(flash);
            }

            flash.Position = position;
            flash.IsPlaying= true;
            flash.TimeElapsed = TimeSpan.Zero;
            flash.AnimationDuration = TimeSpan.FromMilliseconds(340);

            return flash;
        }
        /// <summary>
        /// Reuses the first idle sprite or appends one. Reset runs before the parameters are copied
        /// so it cannot overwrite them, and Play starts the sprite last. Callers set Position
        /// afterwards.
        /// </summary>
        AnimatedSprite GetAvailableSprite(Rectangle frameBoundary, Rectangle frameDimensions, TimeSpan updateInterval, TimeSpan animationDuration, int frameCount, Color renderColor, bool useFadeout, float renderScale, float depth, bool useLooping)
        {
            AnimatedSprite sprite = null;

            for (int index = 0; index < sprites.Count; index++)
            {
                if (sprites[index].IsPlaying)
                    continue;

                sprite = sprites[index];
                break;
            }

            if (sprite == null)
            {
                sprite = new AnimatedSprite();
                sprites.Add(sprite);
            }

            sprite.Reset();
            sprite.CurrentFrame = frameDimensions;
            sprite.FrameCount = frameCount;
            sprite.FrameBoundary = frameBoundary;
            sprite.FrameDimensions = frameDimensions;
            sprite.FrameUpdateInterval = updateInterval;
            sprite.AnimationDuration = animationDuration;
            sprite.RenderColor = renderColor;
            sprite.RenderScale = renderScale;
            sprite.UseFadeout = useFadeout;
            sprite.IsLooping = useLooping;
            sprite.Depth = depth;
            sprite.Play();

            return sprite;
        }

        /// <summary>
        /// The box spans four viewport sizes on each side of the origin. With an 800 by 480
        /// viewport, X runs from -3200 up to but not including 3200, and Y from -1920 up to 1920.
        /// Positions are compared without CameraTransform.
        /// </summary>
        bool IsOutOfBounds(Vector2 position)
        {
            Rectangle outOfBounds = new Rectangle( GraphicsDevice.Viewport.Width*-4, GraphicsDevice.Viewport.Height*-4,
                                                GraphicsDevice.Viewport.Width*8, GraphicsDevice.Viewport.Height * 8);

            return !outOfBounds.Contains((int)position.X, (int)position.Y);
        }
        class Animation
        {
            public Vector2 Position;
            public TimeSpan AnimationDuration;
            public bool IsPlaying;
            public TimeSpan TimeElapsed;
            public Rectangle SourceRectangle;

            /// <summary>
            /// Accumulates game time and stops once the duration is reached; Draw reads TimeElapsed
            /// over AnimationDuration as the progress fraction for fades and flash growth.
            /// </summary>
            public void Update(GameTime gameTime)
            {
                TimeElapsed += gameTime.ElapsedGameTime;

                if (TimeElapsed >= AnimationDuration)
                    IsPlaying = false;
            }
        }

        class AnimatedText : Animation
        {
            public String Text;
        }
    }
}
