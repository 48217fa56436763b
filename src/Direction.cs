/// <summary>
/// Four values numbered in order: North 0, South 1, East 2, West 3.
/// </summary>
public enum Direction
{
	North,
	South,
	East,
	West
}
