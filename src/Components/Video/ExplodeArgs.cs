/*
 * Option passed to the three-argument IExploder.Explode overload beside position and text.
 */
namespace ArcadeTowerDefense.Components.Video
{
    public enum ExplodeArgs
    {
        Default, TextOnly
    }
}
