/*
 * Distinguishes static sprites from animated ones; EnemyDefinition defaults to Static.
 */
namespace ArcadeTowerDefense
{
	public enum AnimationType
	{
		Static,
		Animated
	}
}
