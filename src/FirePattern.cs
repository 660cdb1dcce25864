/*
 * Firing styles; EnemyDefinition.FireType starts at Standard, the zero value, unless set.
 */
using Microsoft.Xna.Framework;

namespace ArcadeTowerDefense
{
    public enum FirePattern
    {
        Standard,
        Arc
    }
}
