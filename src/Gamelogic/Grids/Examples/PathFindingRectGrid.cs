/*
 * Finds and draws A* paths on a rectangular grid of WalkableCell. InitGrid gives each cell a
 * Perlin-noise movement cost and a color from that cost. It then takes the grid's first and last
 * points as start and goal and draws a path. A left click toggles a cell between walkable and
 * blocked, a right click sets start or goal in turn, and each click redraws the path. pathMode
 * picks the search: grid step count, distance between mapped positions, or the cells' own costs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gamelogic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Gamelogic.Grids.Examples
{
	public class PathFindingRectGrid : GridBehaviour<RectPoint>
	{
		public PathMode pathMode;
		public Color blockedColor = Color.black;
		public Color pathColor = ExampleUtils.Colors[6];
		public Color startColor = ExampleUtils.Colors[5];
		public Color goalColor = ExampleUtils.Colors[7];
		public SpriteCell pathPrefab;
		public GameObject pathRoot;
		/// <summary>
		/// Flips on each accepted right click, so start and goal are set alternately.
		/// </summary>
		private bool selectStart = true;

		[Header("Colors")]
		public Gradient weightGradient;

		private RectPoint start;
		private RectPoint goal;

		private RectGrid<WalkableCell> walkableGrid;

		public override void InitGrid()
		{
			walkableGrid = (RectGrid<WalkableCell>) Grid.CastValues<WalkableCell, RectPoint>();

			//Step 1: Every cell starts walkable
			//We also create a noise-based cost for each field
			foreach (var p in walkableGrid)
			{
				walkableGrid[p].IsWalkable = true; 

				// Sums four octaves of noise, each at double the frequency and half the weight of
				// the last. Dividing by dimension minus 1 runs the coordinates from 0 to 1 across
				// the grid.
				float noise = 0.5f * Mathf.PerlinNoise(p.X / (float) (GridBuilder.Dimensions.X - 1), p.Y / (float) (GridBuilder.Dimensions.Y - 1)) +
							  0.25f * Mathf.PerlinNoise(p.X / (float) (GridBuilder.Dimensions.X - 1) * 2, p.Y / (float) (GridBuilder.Dimensions.Y - 1) * 2) +
							  0.125f * Mathf.PerlinNoise(p.X / (float) (GridBuilder.Dimensions.X - 1) * 4, p.Y / (float) (GridBuilder.Dimensions.Y - 1) * 4) +
							  0.0625f * Mathf.PerlinNoise(p.X / (float) (GridBuilder.Dimensions.X - 1) * 8, p.Y / (float) (GridBuilder.Dimensions.Y - 1) * 8);

				float costNoise = noise;
				walkableGrid[p].MovementCost = costNoise;
			}

			float min = Grid.Min(p => walkableGrid[p].MovementCost);
			float max = Grid.Max(p => walkableGrid[p].MovementCost);

			//Calculate movement cost such that is aligns with the min and max
			foreach (var d in walkableGrid.Values)
			{
				// Rescales raw noise into MinCost to 2*MinCost: the lowest cell gets 1, the
				// highest 2 and a midway one 1.5. The color lookup maps that range back onto 0..1
				// along weightGradient.
				d.MovementCost = WalkableCell.MinCost + WalkableCell.MinCost * (d.MovementCost - min) / (max - min);
				d.Color = weightGradient.Evaluate((d.MovementCost - WalkableCell.MinCost) / WalkableCell.MinCost);
			}

			start = walkableGrid.First();
			goal = walkableGrid.Last();

			UpdatePath();
		}

		private float EuclideanDistance(RectPoint p, RectPoint q)
		{
			float dx = Map[p].x - Map[q].x;
			float dy = Map[p].y - Map[q].y;
			float distance = Mathf.Sqrt(dx * dx + dy * dy);

			return distance;
		}

		public void OnLeftClick(RectPoint clickedPoint)
		{
			ToggleCellWalkability(clickedPoint);
			UpdatePath();
		}

		public void OnRightClick(RectPoint clickedPoint)
		{
			SetStartOrGoal(clickedPoint);
			UpdatePath();
		}

		private void ToggleCellWalkability(RectPoint clickedPoint)
		{
			walkableGrid[clickedPoint].IsWalkable = !walkableGrid[clickedPoint].IsWalkable;

			var newColor = walkableGrid[clickedPoint].IsWalkable ? weightGradient.Evaluate((walkableGrid[clickedPoint].MovementCost - WalkableCell.MinCost) / WalkableCell.MinCost) : blockedColor;

			walkableGrid[clickedPoint].Color = newColor;
		}

		private void SetStartOrGoal(RectPoint clickedPoint)
		{
			// Start and goal never land on one point. Clicking the goal while start is due only
			// sets the goal again, and clicking the start while goal is due changes nothing.
			if (selectStart && clickedPoint != goal)
			{
				start = clickedPoint;
				selectStart = false;
			}
			else if (clickedPoint != start)
			{
				goal = clickedPoint;
				selectStart = true;
			}
		}

		public IEnumerable<RectPoint> GetGridPath()
		{
			// Every step costs MinCost, so cell weights play no part and the path with the fewest
			// steps wins.
			return Algorithms.AStar(walkableGrid, start, goal, (p, q) => p.DistanceFrom(q), c => c.IsWalkable, (p, q) => WalkableCell.MinCost);
		}

		public IEnumerable<RectPoint> GetEuclideanPath()
		{
			// Both the estimate and the step cost use the distance between mapped positions, which
			// favors straight lines on screen.
			return Algorithms.AStar(walkableGrid, start, goal, EuclideanDistance, c => c.IsWalkable, EuclideanDistance);
		}

		public IEnumerable<RectPoint> GetWeightedPath()
		{
			// The estimate counts each remaining step at MinCost, the lowest cost InitGrid
			// assigns, while real steps cost the mean of their two cells.
			return Algorithms.AStar(walkableGrid, start, goal, (p, q) => p.DistanceFrom(q) * WalkableCell.MinCost, c => c.IsWalkable, GetMovementCost);
		}

		private float GetMovementCost(RectPoint p1, RectPoint p2)
		{
			// Cells of cost 1.2 and 1.8 give a step cost of 1.5.
			return (walkableGrid[p1].MovementCost + walkableGrid[p2].MovementCost) / 2;
		}

		private void UpdatePath()
		{
			// Old path markers are cleared before drawing; outside play mode the immediate variant
			// is used.
			if (Application.isPlaying)
			{
				pathRoot.transform.DestroyChildren();
			}
			else
			{
				pathRoot.transform.DestroyChildrenImmediate();
			}

			IEnumerable<RectPoint> path = null;

			switch (pathMode)
			{
				case PathMode.GridPath:
					path = GetGridPath();
					break;

				case PathMode.EuclideanPath:
					path = GetEuclideanPath();
					break;

				case PathMode.WeightedPath:
					path = GetWeightedPath();
					break;
			}

			// Nothing is drawn when path is null, as happens for a pathMode that none of the cases
			// handle.
			if (path == null)
			{
				return;
			}

			foreach (var point in path)
			{
				var cell = Instantiate(pathPrefab);
				cell.transform.parent = pathRoot.transform;
				cell.transform.localScale = Vector3.one * .5f;
				cell.transform.localPosition = Map[point];

				if (point == start)
				{
					cell.Color = startColor;
				}
				else if (point == goal)
				{
					cell.Color = goalColor;
				}
				else
				{
					cell.Color = pathColor;
				}
			}
		}
	}
}
