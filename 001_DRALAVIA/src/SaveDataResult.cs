/// <summary>
/// Outcome of a storage write; Ok and Success are the same result.
/// </summary>
public enum SaveDataResult
{
	Ok = 0,
	Success = Ok,
	Failed = 1
}
