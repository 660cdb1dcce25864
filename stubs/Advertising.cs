// Stand-in for the phone's ad service (Microsoft.Advertising.Mobile.Xna): a plain ad slot. Each
// visible ad is drawn as an empty dark box with its border colour; no ad is fetched or shown.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Advertising.Mobile.Xna
{
    public class AdGameComponent : DrawableGameComponent
    {
        public static AdGameComponent Current { get; private set; }

        private readonly List<DrawableAd> ads = new List<DrawableAd>();
        private SpriteBatch spriteBatch;
        private Texture2D pixel;

        private AdGameComponent(Game game) : base(game)
        {
            // Ads sit on top of everything the game draws.
            DrawOrder = int.MaxValue;
        }

        public static void Initialize(Game game, string applicationId)
        {
            Current = new AdGameComponent(game);
        }

        public DrawableAd CreateAd(string adUnitId, Rectangle displayRectangle, bool startRotation)
        {
            var ad = new DrawableAd { DisplayRectangle = displayRectangle, Visible = true };
            ads.Add(ad);
            return ad;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            pixel = new Texture2D(GraphicsDevice, 1, 1);
            pixel.SetData(new[] { Color.White });
        }

        public override void Draw(GameTime gameTime)
        {
            // The game adds this component after its own Initialize, which leaves it uninitialized.
            if (spriteBatch == null)
                LoadContent();

            spriteBatch.Begin();
            foreach (DrawableAd ad in ads)
            {
                if (!ad.Visible)
                    continue;

                Rectangle r = ad.DisplayRectangle;
                spriteBatch.Draw(pixel, r, ad.BorderColor);
                r.Inflate(-2, -2);
                spriteBatch.Draw(pixel, r, Color.Black);
            }
            spriteBatch.End();
        }
    }

    public class DrawableAd
    {
        public Rectangle DisplayRectangle { get; set; }
        public bool Visible { get; set; }
        public Color BorderColor { get; set; }
    }
}
