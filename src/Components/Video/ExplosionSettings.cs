using System;
using System.Collections.Generic;

namespace ArcadeTowerDefense.Components.Video {
    /// <summary>
    /// ExplosionSettings is a helper class that holds state
    /// about explosions requested from other components.
    /// </summary>
    public class ExplosionSettings {
        /// <summary>
        /// Texture Asset names for explosions
        /// </summary>
        public List<String> TextureAssetNames;

        /// <summary>
        /// Constructs a new ExplosionSettings instance
        /// </summary>
        public ExplosionSettings() {
            // Starts with no assets; callers add the names.
            TextureAssetNames = new List<String>();
        }
    }
}
