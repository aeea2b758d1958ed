// Stand-in for Sony's PS4 SaveData Mounting (outside code): a mount is the save's folder; a
// read-write mount leaves a mark in sce_sys until it is unmounted, and a save still marked when
// mounted again is broken, as after an interrupted write.
using System.IO;

namespace Sony.PS4.SaveData
{
	public static partial class Mounting
	{
		public static void Mount(MountRequest request, MountResponse response)
		{
			string dir = Main.SaveDir(request.UserId, request.DirName.Data);
			bool exists = Directory.Exists(dir);
			bool create = (request.MountMode & MountModeFlags.Create) != 0;
			response.ReturnCode = ReturnCodes.Success;
			if (exists && File.Exists(WriteMark(dir)))
			{
				response.ReturnCode = ReturnCodes.Sce_Save_Data_Error_Save_Data_Broken;
			}
			else if (exists && create)
			{
				response.ReturnCode = ReturnCodes.Sce_Save_Data_Error_Exists;
			}
			else if (!exists && !create)
			{
				response.ReturnCode = ReturnCodes.Sce_Save_Data_Error_Not_Found;
			}
			else
			{
				Directory.CreateDirectory(Path.Combine(dir, "sce_sys"));
				if ((request.MountMode & MountModeFlags.RdWr) != 0)
				{
					File.WriteAllText(WriteMark(dir), string.Empty);
				}
				response.MountPoint = new MountPoint { PathName = new MountPointName { Data = dir } };
			}
		}

		public static void SetMountParams(SetMountParamsRequest request, EmptyResponse response)
		{
			SaveDataParams p = request.Params;
			File.WriteAllLines(ParamFile(request.MountPointName.Data), new[] { p.Title, p.SubTitle, p.Detail, p.UserParam.ToString() });
			response.ReturnCode = ReturnCodes.Success;
		}

		public static void SaveIcon(SaveIconRequest request, EmptyResponse response)
		{
			// The app's package (/app0) holds the StreamingAssets under Media.
			string icon = request.IconPath.Replace("/app0/Media/StreamingAssets", UnityEngine.Application.streamingAssetsPath);
			response.ReturnCode = ReturnCodes.Sce_Save_Data_Error_Not_Found;
			if (File.Exists(icon))
			{
				File.Copy(icon, Path.Combine(request.MountPointName.Data, "sce_sys", "icon0.png"), true);
				response.ReturnCode = ReturnCodes.Success;
			}
		}

		public static void Unmount(UnmountRequest request, EmptyResponse response)
		{
			string dir = request.MountPointName.Data;
			response.ReturnCode = ReturnCodes.Sce_Save_Data_Error_Not_Found;
			if (Directory.Exists(dir))
			{
				File.Delete(WriteMark(dir));
				if (request.Backup)
				{
					Main.CopyDir(dir, Main.BackupDir(dir));
				}
				response.ReturnCode = ReturnCodes.Success;
			}
		}

		internal static string WriteMark(string dir)
		{
			return Path.Combine(dir, "sce_sys", "mounted-rw");
		}

		internal static string ParamFile(string dir)
		{
			return Path.Combine(dir, "sce_sys", "param.txt");
		}

		public partial class MountRequest
		{
			public int UserId;
			public bool Async;
			public DirName DirName;
			public MountModeFlags MountMode;
			public ulong Blocks;
		}

		public partial class MountResponse : ResponseBase
		{
			public MountPoint MountPoint;
			public ulong RequiredBlocks;
		}

		public partial class MountPoint
		{
			public MountPointName PathName;
		}

		[System.Flags]
		public enum MountModeFlags
		{
			RdOnly = 1, RdWr = 2, Create = 4
		}

		public partial class SetMountParamsRequest
		{
			public int UserId;
			public MountPointName MountPointName;
			public bool Async;
			public SaveDataParams Params;
		}

		public partial class SaveIconRequest
		{
			public int UserId;
			public MountPointName MountPointName;
			public string IconPath;
			public bool Async;
		}

		public partial class UnmountRequest
		{
			public MountPointName MountPointName;
			public bool Backup;
			public int UserId;
			public bool Async;
		}
	}
}
