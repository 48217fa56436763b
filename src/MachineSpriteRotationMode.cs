/// <summary>
/// Five values numbered 0 to 4; NoRotation, being 0, is the default.
/// </summary>
public enum MachineSpriteRotationMode
{
	NoRotation,
	SimpleRotation,
	SpriteSelection,
	HorizontalVerticalMode,
	AutoRotate
}
