/// <summary>
/// Nine values: None 0, North to West 1 to 4, then the four corner values 5 to 8.
/// </summary>
public enum WallPosition
{
	None,
	North,
	South,
	East,
	West,
	NorthEastCorner,
	NorthWestCorner,
	SouthEastCorner,
	SouthWestCorner
}
