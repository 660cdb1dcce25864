using System;
using ArcadeTowerDefense;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ArcadeTowerDefense.Components.Video
{
    public class AnimatedSprite
    {
        // as animated sprite sheets are ordered by rows, frames advance along a row and then down to the next.
        public Rectangle FrameBoundary = Rectangle.Empty;

        public Vector2 Position;
        public Vector2 Velocity;
        public Rectangle FrameDimensions;
        public Rectangle CurrentFrame;
        public TimeSpan FrameUpdateInterval = new TimeSpan( 0, 0, 1 );
        public TimeSpan AnimationDuration;
        private TimeSpan timeSinceLastUpdate = TimeSpan.Zero;
        public TimeSpan TimeElapsed = TimeSpan.Zero;
        public Color RenderColor = Color.White;
        public bool IsPlaying;
        public bool IsLooping;

        public string TextureKey = string.Empty;
        /// <summary>
        /// Defines the scale amount the sprites in SpriteBatch are to be scaled by.
        /// </summary>
        public float RenderScale = 1;
        public float Depth = 1f;
        /// <summary>
        /// Determines if the animation will fade out as the duration is reached
        /// </summary>
        public bool UseFadeout = true;
        /// <summary>
        /// Indicates how many frames are contained within the animation
        /// </summary>
        public int FrameCount = -1;
        /// <summary>
        /// The index of the frame that's currently rendered.
        /// </summary>
        public int CurrentFrameIndex;

        public AnimatedSprite()
        {
        }

        /// <summary>
        /// Time accumulates only while playing; frames advance once per FrameUpdateInterval, one
        /// second by default.
        /// </summary>
        public void Update( GameTime gameTime )
        {
            if( IsPlaying )
            {
                timeSinceLastUpdate += gameTime.ElapsedGameTime;
                TimeElapsed += gameTime.ElapsedGameTime;

                if( UseFadeout )
                {
                    // Alpha falls linearly from 1 to 0 over AnimationDuration, e.g. 750 ms left of
                    // 1000 ms gives 0.75.
                    var ms = AnimationDuration.TotalMilliseconds - TimeElapsed.TotalMilliseconds;
                    var alpha = (float)( ms / AnimationDuration.TotalMilliseconds );
                    RenderColor = new Color( 1f, 1f, 1f, alpha );
                    // Stops once the byte alpha rounds to zero; a zero AnimationDuration gives a
                    // NaN alpha here.
                    if ( RenderColor.A == 0f )
                    {
                        Stop();
                    }
                }

                if( timeSinceLastUpdate >= FrameUpdateInterval )
                {
                    timeSinceLastUpdate = TimeSpan.Zero;
                    IncrementFrame();

                    bool shouldLoop = false;
                    if( FrameBoundary != Rectangle.Empty )
                    {
                        // True once the frame moves below the boundary or reaches its right edge.
                        shouldLoop = CurrentFrame.Y >= FrameBoundary.Bottom || CurrentFrame.X < FrameBoundary.Right == false;
                    }
                    // return to where we should be sampling from!
                    if( shouldLoop )
                    {
                        CurrentFrame = new Rectangle( FrameBoundary.X, FrameBoundary.Y, FrameDimensions.Width, FrameDimensions.Height );
                    }

                    // Stop resets CurrentFrame to empty, but the next line then gives it the frame
                    // size again at the origin.
                    if( ( shouldLoop && IsLooping == false ) || TimeElapsed >= AnimationDuration )
                    {
                        Stop();
                    }
                    CurrentFrame = new Rectangle( CurrentFrame.X, CurrentFrame.Y, FrameDimensions.Width, FrameDimensions.Height );
                }

                Position += Velocity;
            }
        }

        /// <summary>
        /// Increments the index of the current frame, and assigns the source frame accordingly. If the frame index is out of bounds,
        /// the current frame index is set to 0.
        /// </summary>
        public void IncrementFrame()
        {
            CurrentFrameIndex += 1;
            CurrentFrame.X += FrameDimensions.Width;
            if ( CurrentFrame.X >= FrameBoundary.Right )
            {
                CurrentFrame.X = FrameBoundary.X;
                CurrentFrame.Y += FrameDimensions.Height;
            }

            // Here X was already wrapped above, so this condition only holds when the boundary is
            // empty and X stays at or past 0.
            if ( FrameBoundary != Rectangle.Empty && CurrentFrame.X >= FrameBoundary.Right && CurrentFrame.Y >= FrameBoundary.Bottom )
            {
                CurrentFrame = FrameDimensions;
            }

            // FrameCount defaults to -1, so unless it is set every frame resets to index 0 and the
            // boundary origin.
            if ( CurrentFrameIndex >= FrameCount )
            {
                CurrentFrameIndex = 0;
                CurrentFrame.X = FrameBoundary.X;
                CurrentFrame.Y = FrameBoundary.Y;
            }
        }

        /// <summary>
        /// Leaves FrameDimensions, FrameBoundary, position and colour as they are, so a sprite can
        /// be replayed with the same layout.
        /// </summary>
        public void Reset()
        {
            AnimationDuration = TimeSpan.Zero;
            timeSinceLastUpdate = TimeSpan.Zero;
            TimeElapsed = TimeSpan.Zero;
            IsPlaying = false;
            IsLooping = false;
            Velocity = Vector2.Zero;
            CurrentFrame = Rectangle.Empty;
            CurrentFrameIndex = 0;
        }

        public void Play()
        {
            IsPlaying = true;
        }

        public void Stop()
        {
            Reset();
        }
    }
}
