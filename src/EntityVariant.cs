/*
 * Variant labels A through D and S for entities.
 */
namespace ArcadeTowerDefense
{
    public enum EntityVariant
    {
        A,
        B,
        C,
        D,
        S
    }
}
