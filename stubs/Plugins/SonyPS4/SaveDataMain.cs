// Stand-in for Sony's PS4 SaveData plugin, library setup and shared types (outside code): save data
// lives in folders under the temp dir, <StandInSaveRoot>/<user>/saves/<dir> with backups beside
// them in <user>/backups/<dir>.
using System;
using System.Diagnostics;
using System.IO;

namespace Sony.PS4.SaveData
{
	public static partial class Main
	{
		public static string StandInSaveRoot
		{
			get { return Path.Combine(Path.GetTempPath(), "standin-ps4-savedata-" + Process.GetCurrentProcess().Id); }
		}

		public static InitResult Initialize(InitSettings settings)
		{
			Directory.CreateDirectory(StandInSaveRoot);
			return new InitResult
			{
				Initialized = Directory.Exists(StandInSaveRoot),
				SceSDKVersion = "stand-in",
				DllVersion = typeof(Main).Assembly.GetName().Version
			};
		}

		/// <summary>Nothing is held open between calls, so there is nothing to release.</summary>
		public static void Terminate()
		{
		}

		internal static string SaveDir(int userId, string dirName)
		{
			return Path.Combine(StandInSaveRoot, userId.ToString(), "saves", dirName);
		}

		internal static string BackupDir(string saveDir)
		{
			return Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(saveDir)), "backups", Path.GetFileName(saveDir));
		}

		internal static void CopyDir(string from, string to)
		{
			if (Directory.Exists(to)) Directory.Delete(to, true);
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
			{
				string target = Path.Combine(to, Path.GetRelativePath(from, file));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
		}

		/// <summary>Empties the console's save storage and puts the dialog answer back to OK.</summary>
		internal static void ResetInternal()
		{
			if (Directory.Exists(StandInSaveRoot)) Directory.Delete(StandInSaveRoot, true);
			Dialogs.StandInAnswer = Dialogs.DialogCallResults.Ok;
		}
	}

	public partial class InitSettings
	{
		public ThreadAffinity Affinity;
	}

	public partial class InitResult
	{
		public bool Initialized;
		public string SceSDKVersion;
		public Version DllVersion;
	}

	public enum ThreadAffinity
	{
		Core1_3
	}

	public partial class SaveDataException : Exception
	{
	}

	public partial class ResponseBase
	{
		public ReturnCodes ReturnCode { get; internal set; }
		public int ReturnCodeValue { get { return (int)ReturnCode; } }
		public bool IsErrorCode { get { return ReturnCode != ReturnCodes.Success; } }

		public string ConvertReturnCodeToString(FunctionTypes function)
		{
			return function + ": " + ReturnCode;
		}
	}

	public partial class EmptyResponse : ResponseBase
	{
	}

	public enum FunctionTypes
	{
		Mount, Dialogs_OpenDialog, Deleting, Mounting_SetMountParams, Mounting_SaveIcon, Mounting_Unmount,
		Backups_CheckBackup, Backups_RestoreBackup
	}

	public enum ReturnCodes
	{
		Success = 0,
		// Both spellings mean a broken save and have one value.
		Sce_Save_Data_Error_Save_Data_Broken = -1,
		Sce_Save_Util_Error_Sce_Save_Data_Error_Broken = -1,
		Sce_Save_Data_Error_Exists = -2,
		Sce_Save_Data_Error_Not_Enough_Space = -3,
		Sce_Save_Data_Error_Not_Found = -4
	}

	public partial class DirName
	{
		public string Data;
	}

	public partial class MountPointName
	{
		public string Data;
	}

	public partial class SaveDataParams
	{
		public string Title;
		public string SubTitle;
		public string Detail;
		public uint UserParam;
	}
}
