// Stand-in for Sony's PS4 SaveData Backups (outside code): the backup is the copy taken by the last
// unmount with Backup set.
using System.IO;

namespace Sony.PS4.SaveData
{
	public static partial class Backups
	{
		/// <summary>
		/// The Async flag is ignored: the stub fills the response before returning, unlike the
		/// plugin's queued requests.
		/// </summary>
		public static void CheckBackup(CheckBackupRequest request, CheckBackupResponse response)
		{
			string backup = Main.BackupDir(Main.SaveDir(request.UserId, request.DirName.Data));
			response.ReturnCode = ReturnCodes.Sce_Save_Data_Error_Not_Found;
			if (Directory.Exists(backup))
			{
				response.ReturnCode = ReturnCodes.Success;
				string paramFile = Mounting.ParamFile(backup);
				response.HasParams = File.Exists(paramFile);
				if (response.HasParams)
				{
					string[] lines = File.ReadAllLines(paramFile);
					response.Params = new SaveDataParams { Title = lines[0], SubTitle = lines[1], Detail = lines[2], UserParam = uint.Parse(lines[3]) };
				}
			}
		}

		public static void RestoreBackup(RestoreBackupRequest request, EmptyResponse response)
		{
			string dir = Main.SaveDir(request.UserId, request.DirName.Data);
			response.ReturnCode = ReturnCodes.Sce_Save_Data_Error_Not_Found;
			if (Directory.Exists(Main.BackupDir(dir)))
			{
				Main.CopyDir(Main.BackupDir(dir), dir);
				response.ReturnCode = ReturnCodes.Success;
			}
		}

		public partial class CheckBackupRequest
		{
			public bool Async;
			public DirName DirName;
			public int UserId;
		}

		public partial class CheckBackupResponse : ResponseBase
		{
			public bool HasParams;
			public SaveDataParams Params;
		}

		public partial class RestoreBackupRequest
		{
			public bool Async;
			public DirName DirName;
			public int UserId;
		}
	}
}
