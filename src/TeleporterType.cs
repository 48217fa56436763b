/// <summary>
/// Two values: Sender 0 and Reciever 1; Sender is the default.
/// </summary>
public enum TeleporterType
{
	Sender,
	Reciever
}
