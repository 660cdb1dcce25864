/*
 * Describes one enemy wave: the enemy type indexes to spawn, a spawn delay, and whether it has
 * spawned.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace ArcadeTowerDefense
{
	public class WaveDefinition
	{
		public List<int> EnemyTypeIndexes;
		public TimeSpan SpawnAfter = TimeSpan.Zero;
		public bool HasSpawned=false;

		public WaveDefinition ()
		{
		}
	}
}
