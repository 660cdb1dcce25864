/*
 * A grid cell listing its entities and neighbouring cells, with initial capacity for 100 entities
 * and 8 cells.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace ArcadeTowerDefense.Screens
{
	public class CollisionGridCell
	{
		public List<Entity> Entities;
		public List<CollisionGridCell> AdjacentCells;

		public CollisionGridCell ()
		{
			Entities = new List<Entity> (100);
			AdjacentCells = new List<CollisionGridCell>(8);
		}

	}
}
