using System;
using System.IO;

/// <summary>
/// Desktop storage: one file per save name in the base folder. Every request completes at once,
/// so the completion delegate runs before the call returns.
/// </summary>
public class DesktopPlatformStorageProvider : IStorageProvider
{
	private string BasePath;

	public DesktopPlatformStorageProvider(string InBasePath)
	{
		BasePath = InBasePath;
	}

	private string GetFilePath(string SaveName)
	{
		return Path.Combine(BasePath, SaveName);
	}

	/// <summary>
	/// A save that was never written answers NotFound; a file that cannot be read answers Failed.
	/// </summary>
	public bool LoadData(string SaveName, int UserIndex, Action<string, int, LoadDataResult, byte[]> OnCompletedDelegate)
	{
		string FilePath = GetFilePath(SaveName);
		if(!File.Exists(FilePath))
		{
			OnCompletedDelegate(SaveName, UserIndex, LoadDataResult.NotFound, null);
			return true;
		}

		byte[] Data = null;
		LoadDataResult Result = LoadDataResult.Ok;
		try
		{
			Data = File.ReadAllBytes(FilePath);
		}
		catch(Exception E)
		{
			CDralaviaDebug.LogError(E.ToString());
			Result = LoadDataResult.Failed;
		}

		OnCompletedDelegate(SaveName, UserIndex, Result, Data);
		return true;
	}

	public bool SaveData(string SaveName, int UserIndex, byte[] Data, Action<string, int, SaveDataResult> OnCompletedDelegate)
	{
		SaveDataResult Result = SaveDataResult.Ok;
		try
		{
			Directory.CreateDirectory(BasePath);
			File.WriteAllBytes(GetFilePath(SaveName), Data);
		}
		catch(Exception E)
		{
			CDralaviaDebug.LogError(E.ToString());
			Result = SaveDataResult.Failed;
		}

		OnCompletedDelegate(SaveName, UserIndex, Result);
		return true;
	}

	/// <summary>
	/// Deleting a save that does not exist succeeds.
	/// </summary>
	public bool DeleteData(string SaveName, int UserIndex, Action<string, int, DeleteDataResult> OnCompletedDelegate)
	{
		DeleteDataResult Result = DeleteDataResult.NoError;
		try
		{
			string FilePath = GetFilePath(SaveName);
			if(File.Exists(FilePath))
				File.Delete(FilePath);
		}
		catch(Exception E)
		{
			CDralaviaDebug.LogError(E.ToString());
			Result = DeleteDataResult.AccessError;
		}

		OnCompletedDelegate(SaveName, UserIndex, Result);
		return true;
	}
}
