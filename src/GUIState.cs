/// <summary>
/// Three values numbered 0 to 2 in order; None is the default.
/// </summary>
public enum GUIState
{
	None,
	Layout,
	Entites
}
