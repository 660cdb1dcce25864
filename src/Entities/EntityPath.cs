/*
 * An ordered list of path nodes. Add makes each node a new entity at the given position that
 * shares this path's game state, and the indexer and Count read that list directly.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ArcadeTowerDefense.Entities
{
	public class EntityPath : Entity
	{
		public List<EntityPathNode> Nodes;

		public EntityPath (GameState state) : base (state)
		{
			Nodes = new List<EntityPathNode>();
		}

		public void Add(Vector2 position)
		{
			var epn = new EntityPathNode(this.GameState);
			epn.Position = position; 

			Nodes.Add (epn);

		}

		public EntityPathNode this[int index]
		{
			get{ return Nodes[index]; }
		}

		public int Count
		{
			get{ return Nodes.Count; }
		}

	}
}
