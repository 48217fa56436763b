public enum ImporterType
{
	NormalInput,
	Templates = NormalInput,//the importer that buys its chosen item (Importer.Update names it Templates)
	/// <summary>
	/// This is 1, because Templates shares value 0 with NormalInput.
	/// </summary>
	GlobalInventoryOutput
}
