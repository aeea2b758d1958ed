/*
 * Turns game objects into bytes and hands them to a platform storage back end that the constructor
 * picks once, then reports each result through the caller's callback. Every slot read, write and
 * delete uses a storage name made of SaveName plus a two-digit slot at user index 0, and settings
 * use the fixed name Settings. While a save game is being written, its difficulty and progress are
 * kept under its byte array so the PS4 information callback can build a subtitle, and the entry is
 * dropped when the write completes. Static helpers read and write default data files under an
 * asset path.
 */
using System;
using System.Collections.Generic;
using DRALAVIA;
using PRG;
using UnityEngine;
using System.IO;

public class CSaveDataManager : CDralaviaManagerBase {
	#region Fields
	/// <summary>
	/// Set in OnAddManager and cleared in OnRemoveManager, so Instance is null outside that window.
	/// </summary>
	private static CSaveDataManager s_Instance = null;
	private IStorageProvider StorageProvider;
	private bool m_bSavegameLoaded = false;
    private bool m_bWriteSavegame = false;

	private struct SaveGameMetaData	{
		public float Progress;
		public int Difficulty;
	}
	/// <summary>
	/// byte[] keys compare by reference, so an entry is found only through the same array instance
	/// that WriteDataToSlot stored, not through an array with equal contents.
	/// </summary>
	private Dictionary<byte[], SaveGameMetaData> MetaData = new Dictionary<byte[], SaveGameMetaData>();
	#endregion

	public static CSaveDataManager Instance { get { return s_Instance; } }

	public static string EditorSavePath { get { return Application.persistentDataPath + "/editor/"; } }
	public static string DesktopGameSavePath	{ get { return Application.persistentDataPath + "/game/"; } }

	#region Constructor
	/// <summary>
	/// Picks the storage provider from the running platform; Xbox One and any platform not listed
	/// throw NotSupportedException, so construction fails there.
	/// </summary>
	public CSaveDataManager()
	{
		switch(Application.platform)		{
			case RuntimePlatform.PS4:	{
				// The PS4 provider is given GetPS4SaveInformation as the callback that supplies
				// the title and subtitle strings for each save.
				CPS4StorageProvider.Instance.SetInformationProvider(GetPS4SaveInformation);
				StorageProvider = CPS4StorageProvider.Instance;
				break;
			}
			case RuntimePlatform.XboxOne:		{
				throw new NotSupportedException("Needs implementation");
			}
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.WindowsEditor:
			case RuntimePlatform.WindowsPlayer:
			case RuntimePlatform.OSXPlayer:
			case RuntimePlatform.OSXDashboardPlayer:
			case RuntimePlatform.LinuxPlayer:
			case RuntimePlatform.LinuxEditor:		{
				// Editor runs store under persistentDataPath/editor/ and player builds under
				// persistentDataPath/game/, which keeps the two sets of saves apart.
				StorageProvider = new DesktopPlatformStorageProvider(CDralaviaAppInfo.IsInEditor() ? EditorSavePath : DesktopGameSavePath);
				break;
			}

			default:	{
					throw new NotSupportedException("Platform not supported");
				}
		}
	}
	#endregion

	/// <summary>
	/// Answers the PS4 provider's requests for display text. Names starting with User are treated
	/// as game slots, and any other name as settings.
	/// </summary>
	private string GetPS4SaveInformation(string SaveName, int UserIndex, PS4StorageDetail Detail, byte[] Data)
	{
		switch(Detail)		{
			case PS4StorageDetail.Title:			{
				if(SaveName.StartsWith("User"))
					return "FOX n FORESTS";

				return "FOX n FORESTS Game Settings";
			}
			case PS4StorageDetail.SubTitle:		{
				if(SaveName.StartsWith("User"))				{
					// Strips the prefix to recover the slot: User03 gives 03, which parses to 3
					// and is shown as 4 because Slot + 1 is displayed. A suffix that is not an
					// integer makes int.Parse throw.
					string SlotStr = SaveName.Replace("User", string.Empty);
					int Slot = int.Parse(SlotStr);
					SaveGameMetaData MetaDataObj;
					// Metadata exists only between WriteDataToSlot storing it and that write
					// completing; without it the subtitle is empty.
					if(MetaData.TryGetValue(Data, out MetaDataObj))					{
						// Difficulty 2 maps to Normal and 3 to Hard; any other value, including 1,
						// stays Easy. Progress is rounded with F0, so 42.6 shows as 43%.
						string Difficulty = "Easy";
						if(MetaDataObj.Difficulty == 2)
							Difficulty = "Normal";
						else if(MetaDataObj.Difficulty == 3)
							Difficulty = "Hard";
						return string.Format("Rick {0} {1} {2}%", Slot + 1, Difficulty, MetaDataObj.Progress.ToString("F0"));
					}

					return string.Empty;
				}

				return "FOX n FORESTS Options";
			}
			case PS4StorageDetail.Description:				return string.Empty;
			default:				return string.Empty;
		}
	}

	protected override void OnAddManager()
	{
		base.OnAddManager();
		s_Instance = this;
	}

	protected override void OnRemoveManager()
	{
		base.OnRemoveManager();
		s_Instance = null;
	}
	
	protected override void OnUpdateManager(float aTimeElapsed)
	{
		base.OnUpdateManager(aTimeElapsed);
    }

	#region Load / Write Savegames
	public void ReadDataFromSlot(string SaveName, int Slot, IArchivable Data, Action<string, int, LoadDataResult, IArchivable> CompletionDelegate)
	{
		// The load completes asynchronously. This closure deserializes into the caller's Data
		// object, then calls back with the caller's SaveName and Slot rather than the combined
		// storage name.
		Action<string, int, LoadDataResult, byte[]> CompletionAction = (CallbackSaveName, User, Result, CallbackData) =>
		{
			if(Result == LoadDataResult.Ok)			{
				DataArchive Ar = new DataArchive(CallbackData);
				try				{
					// The archive built from the loaded bytes goes through the same Serialize that
					// writing uses, so the field order in Serialize fixes the byte layout. If it
					// throws, the result becomes Failed and Data may be left partly filled.
					Data.Serialize(Ar);
				}
				catch(Exception)				{
					Result = LoadDataResult.Failed;
				}
			}

			CompletionDelegate(SaveName, Slot, Result, Data);
		};

		// Slot is formatted with two digits, so slot 3 of SaveName User is stored as User03.
		StorageProvider.LoadData(SaveName + Slot.ToString("00"), 0, CompletionAction);
	}

	public void ReadDataFromSettings(IArchivable Data, Action<string, int, LoadDataResult, IArchivable> CompletionDelegate)
	{
		// Same read path as ReadDataFromSlot, but for the single Settings entry; the callback
		// always receives Settings and slot 0.
		Action<string, int, LoadDataResult, byte[]> CompletionAction = (CallbackSaveName, User, Result, CallbackData) =>
																	  {
																		  if(Result == LoadDataResult.Ok)
																		  {
																			  DataArchive Ar = new DataArchive(CallbackData);
																			  try
																			  {
																				  Data.Serialize(Ar);
																			  }
																			  catch(Exception)
																			  {
																				  Result = LoadDataResult.Failed;
																			  }
																		  }

																		  CompletionDelegate("Settings", 0, Result, Data);
																	  };

		StorageProvider.LoadData("Settings", 0, CompletionAction);
	}

	public void WriteDataToSlot(string SaveName, int Slot, IArchivable Data, Action<string, int, SaveDataResult, IArchivable> CompletionDelegate)
	{
			DataArchive Ar = new DataArchive();
			Data.Serialize(Ar);
			// Only SaveGameData instances get metadata for the PS4 subtitle; other archivable
			// types are written without it.
			SaveGameData Sg = Data as SaveGameData;
			byte[] DataBytes = Ar.GetAllData();
			if(Sg != null)
			{
				SaveGameMetaData MetaData = new SaveGameMetaData()
				{ Difficulty = Sg.Difficulty, Progress = Sg.Progress };
				this.MetaData[DataBytes] = MetaData;
			}

		// ScopedData captures this exact array so the completion removes the matching entry. The
		// removal runs for every result, success or failure, and does nothing for data that had no
		// entry.
		byte[] ScopedData = DataBytes;
		Action<string, int, SaveDataResult> CompletionAction = (CallbackSaveName, CallbackUserIndex, Result)
																=>
															{
																MetaData.Remove(ScopedData);
																CompletionDelegate(SaveName, Slot, Result, Data);
															};

		StorageProvider.SaveData(SaveName + Slot.ToString("00"), 0, DataBytes, CompletionAction);
	}

	public void WriteDataToSettings(IArchivable Data, Action<string, int, SaveDataResult, IArchivable> CompletionDelegate)
	{
		Action<string, int, SaveDataResult> CompletionAction = (CallbackSaveName, CallbackUserIndex, Result) =>
											  CompletionDelegate("Settings", 0, Result, Data);

		DataArchive Ar = new DataArchive();
		Data.Serialize(Ar);

		StorageProvider.SaveData("Settings", 0, Ar.GetAllData(), CompletionAction);
	}

	/// <summary>
	/// Deletes the storage entry named SaveName plus the two-digit slot, then reports back with the
	/// caller's own name and slot.
	/// </summary>
	public void DeleteSlot(string SaveName, int Slot, Action<string, int, DeleteDataResult> CompletionDelegate)
	{
		Action<string, int, DeleteDataResult> CompletionAction = (CallbackSaveName, CallbackUserIndex, Result) =>
													CompletionDelegate(SaveName, Slot, Result);

		StorageProvider.DeleteData(SaveName + Slot.ToString("00"), 0, CompletionAction);
	}

	/// <summary>
	/// Loads the default file for slot 0 through the file loader and deserializes it into Data
	/// synchronously; if the loader returns null, reading Defaults.bytes throws
	/// NullReferenceException.
	/// </summary>
	public void ReadDefaultSaveData(string SaveName, IArchivable Data)
	{
		TextAsset Defaults = null;

		Defaults = CSingleton<CDralaviaFileLoader>.GetInstance().LoadFile<TextAsset>(CDralaviaFileLoader.LoadMode.EDITOR_LOAD_RESOURCES_FOLDER, GetDefaultDataPath(SaveName, 0), typeof(TextAsset));

		DataArchive Ar = new DataArchive(Defaults.bytes);
		Data.Serialize(Ar);
	}

	/// <summary>
	/// Slot is appended without padding, unlike storage names: SaveName Level with Slot 3 gives
	/// Assets/Data/Resources/Data/Level3.bytes.
	/// </summary>
	public static string GetDefaultDataPath(string SaveName, int Slot)
	{
		return "Assets/Data/Resources/Data/" + SaveName + Slot + ".bytes";
	}

	/// <summary>
	/// Writes Data's serialized bytes to the default data file, creating its folder first. Errors
	/// during the write are logged rather than rethrown and the stream is closed in every case, but
	/// a failure to open the file propagates.
	/// </summary>
	public static void SerializeDefaultData(IArchivable Data, string SlotName, int Index)
	{
		DataArchive Ar = new DataArchive();
		Data.Serialize(Ar);

		string Path = GetDefaultDataPath(SlotName, Index);
		
		string directoryname = System.IO.Path.GetDirectoryName(Path);
		if (!Directory.Exists(directoryname))
		{
			Directory.CreateDirectory(directoryname);
		}

		// Create truncates an existing file, so if the new data is shorter than an existing file, no
		// old trailing bytes remain.
		System.IO.Stream Stream = new FileStream(Path, FileMode.Create, FileAccess.ReadWrite);
		Stream.Seek(0, SeekOrigin.Begin);
		try
		{
			byte[] ArData = Ar.GetAllData();
			Stream.Write(ArData, 0, ArData.Length);
		}
		catch(Exception e)
		{
			CDralaviaDebug.LogError(e.ToString());
		}
		finally
		{
			Stream.Close();
			Stream = null;
		}
	}

	#endregion

}
