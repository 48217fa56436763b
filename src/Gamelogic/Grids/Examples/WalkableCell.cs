/*
 * A sprite cell with a movement cost and a walkability flag, used by the pathfinding grid.
 */
using System;

namespace Gamelogic.Grids.Examples
{
	public class WalkableCell : SpriteCell
	{
		/// <summary>
		/// InitGrid rescales the noise costs against this base.
		/// </summary>
		public const float MinCost = 1;

		private float movementCost;

		public float MovementCost
		{
			get { return movementCost; }
			set
			{
				if (movementCost > MinCost)
				{
					throw new ArgumentOutOfRangeException("Movement cost cannot be less than " + MinCost);
				}

				movementCost = value;
			}
		}

		public bool IsWalkable { get; set; }
	}
}
