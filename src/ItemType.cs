/// <summary>
/// Four values numbered 0 to 3; RawResource, being 0, is the default.
/// </summary>
public enum ItemType
{
	RawResource,
	Intermediate,
	FinishedProduct,
	Special
}
