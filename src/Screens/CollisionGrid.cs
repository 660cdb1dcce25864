using System;
using Microsoft.Xna.Framework;

namespace ArcadeTowerDefense.Screens
{
	/// <summary>
	/// Divides a level's boundary into cells, each knowing its adjacent cells.
	/// </summary>
	public class CollisionGrid
	{
		/// <summary>
		/// This cap is not enforced by the grid itself.
		/// </summary>
		public static int MaximumEntitiesPerGridCell = 60;
		/// <summary>
		/// Width and height of a single grid cell in pixels.
		/// </summary>
		public Rectangle CellDimensions;

		/// <summary>
		/// How many collision grid cells we should draw in the x direction, so there's one cell every CellDimensions.width.
		/// </summary>
		public int Width;
		public int Height;

		Level scene;

		public CollisionGrid(Level scene)
		{
			this.scene = scene;

			CellDimensions = new Rectangle(0,0,150,100);
			// Cell counts are whole divisions, so a 1280-wide boundary gives 8 columns and the
			// remainder is dropped.
			Height = this.scene.Boundary.Height/CellDimensions.Height;
			Width = this.scene.Boundary.Width/CellDimensions.Width;

			// Cells are enlarged by 32 and 48 pixels so neighbouring cells overlap.
			CellDimensions = new Rectangle{
				X=0,Y=0,
				Width  =(this.scene.Boundary.Width/Width)+32,
				Height =(this.scene.Boundary.Height/Height)+48
			};
			// The array has 32 spare rows and columns, but only the first Height+1 by Width+1
			// cells are created.
			Array = new CollisionGridCell[Height+32,Width+32];
			
			for(int i = 0; i < Height+1; i++)
			{
				for(int j = 0; j < Width+1; j++)
				{
					Array[i,j] = new CollisionGridCell ();
				}
			}
			// Adjacency is built only for the inner Height by Width cells, and the order of adding
			// sets collision precedence.
			for (int i = 0; i < Height; i++) {
				for (int j = 0; j < Width; j++) {
					var cell = Array [i, j];
					//The order in which you put these in the cell's adjacent cell collections determines
					//their collision precedence!
					if(j-1 >= 0)
						cell.AdjacentCells.Add (Array [i, j-1]);
					
					if(j < Width)
						cell.AdjacentCells.Add (Array [i, j+1]);
					
					if(i-1 >= 0)
						cell.AdjacentCells.Add (Array [i-1, j]);
					
					if(i < Height)
						cell.AdjacentCells.Add (Array [i+1, j]);
					
					if(((j-1 >= 0) && (i-1 >= 0)))
						cell.AdjacentCells.Add (Array [i-1,j-1]);
					
					if((j+1 <= Width+1) && (i-1 >= 0))
						cell.AdjacentCells.Add (Array [i-1,j+1]);
					
					if((j <= Width) && (i <= Height))
						cell.AdjacentCells.Add (Array [i+1,j+1]);
					
					/*if either col or row is 0 then we cannot use them for array indices
					 * without wrapping the array. */
					if((j-1 >= 0) && (i+1 <= Height+1))
						cell.AdjacentCells.Add (Array[i+1,j-1]);
				}
			}
		}

		/// <summary>
		/// Empties each created cell and keeps the cells and their links for the next pass.
		/// </summary>
		public void Clear()
		{
			for(int i = 0; i < Height+1; i++)
			{
				for(int j = 0; j < Width+1; j++)
				{
					Array[i,j].Entities.Clear ();
				}
			}
		}

		public CollisionGridCell[,] Array;
	}
}
