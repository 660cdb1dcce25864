using Microsoft.Xna.Framework.Input;

namespace ArcadeTowerDefense.Extensions
{
	/// <summary>
	/// Helpers for keyboard keys.
	/// </summary>
	public static class KeysExtensions
	{
		/// <summary>
		/// Check if a key is a modifier key, like SHIFT or CTRL or ALT.
		/// </summary>
		/// <returns><c>true</c> if this instance is modifier key the specified key; otherwise, <c>false</c>.</returns>
		/// <param name="key">The key to check.</param>
		public static bool IsModifierKey(this Keys key)
		{
			// The left and right variants of Alt, Shift, Control and Windows count as modifiers;
			// every other key returns false.
			switch(key)
			{
				case Keys.LeftAlt:
				case Keys.LeftShift:
				case Keys.LeftControl:
				case Keys.LeftWindows:
				case Keys.RightAlt:
				case Keys.RightShift:
				case Keys.RightControl:
				case Keys.RightWindows:
					return true;
				default:
					return false;
			}
		}
	}
}
