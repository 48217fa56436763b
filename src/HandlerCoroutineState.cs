/// <summary>
/// Three stages numbered 0 to 2 in order; FirstStage is the default.
/// </summary>
public enum HandlerCoroutineState
{
	FirstStage,
	SecondStage,
	ThirdStage
}
