/// <summary>
/// Three values numbered in order: Exporter 0, Terminator 1, GlobalInventoryInput 2.
/// </summary>
public enum ExporterType
{
	Exporter,
	Terminator,
	GlobalInventoryInput
}
