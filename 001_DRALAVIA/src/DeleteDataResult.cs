/// <summary>
/// Outcome of deleting a save.
/// </summary>
public enum DeleteDataResult
{
	NoError,
	AccessError,
	NoSpaceError
}
