/*
 * Three values: GridPath 0, EuclideanPath 1, WeightedPath 2.
 */
namespace Gamelogic.Grids.Examples
{
	public enum PathMode
	{
		GridPath,
		EuclideanPath,
		WeightedPath
	}
}
