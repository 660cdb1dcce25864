/*
 * Contract for triggering an explosion at a position, optionally with text and an ExplodeArgs
 * option.
 */
using Microsoft.Xna.Framework;

namespace ArcadeTowerDefense.Components.Video
{
    public interface IExploder
    {
        void Explode(Vector2 position);
        void Explode(Vector2 position, string text);
        void Explode(Vector2 position, string text, ExplodeArgs args);
    }
}
