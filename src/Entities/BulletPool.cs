/*
 * A list of reusable bullets handed out in round-robin order. Allocate only grows the list to the
 * requested count. Get returns the next slot, marks it active even if it is still in flight, and
 * wraps back to index 0.
 */
using System;
using System.Collections.Generic;

namespace ArcadeTowerDefense.Entities
{
	public class BulletPool : List<Bullet>
	{
		public static int DefaultSize = 25;

		private int objectIndex = 0;
		private GameState state;

		public BulletPool (GameState state)
		{
			this.state = state;
		}

		public void Allocate()
		{
			Allocate (DefaultSize);
		}

		public void Allocate(int count)
		{
			while (this.Count < count) 
			{
				Add (new Bullet (state) { IsActive = false });
			}
		}

		public Bullet Get()
		{
			Bullet bullet = this [objectIndex];
			bullet.IsActive = true;
			
			objectIndex++;

			if (objectIndex > this.Count - 1) 
			{
				objectIndex = 0;
			}

			return bullet;
		}
	}
}
