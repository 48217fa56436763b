/// <summary>
/// One value, None, which is 0 and so the default of any field.
/// </summary>
public enum CornerStatus
{
	None
}
