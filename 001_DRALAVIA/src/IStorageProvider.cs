using System;

/// <summary>
/// Platform storage for named save blobs. A call returns whether the request was taken; the
/// outcome comes through the completion delegate.
/// </summary>
public interface IStorageProvider
{
	bool LoadData(string SaveName, int UserIndex, Action<string, int, LoadDataResult, byte[]> OnCompletedDelegate);

	bool SaveData(string SaveName, int UserIndex, byte[] Data, Action<string, int, SaveDataResult> OnCompletedDelegate);

	bool DeleteData(string SaveName, int UserIndex, Action<string, int, DeleteDataResult> OnCompletedDelegate);
}
