// Stand-in for Sony's PS4 SaveData Deleting (outside code): removes a save's folder and its backup.
using System.IO;

namespace Sony.PS4.SaveData
{
	public static partial class Deleting
	{
		public static void Delete(DeleteRequest request, EmptyResponse response)
		{
			string dir = Main.SaveDir(request.UserId, request.DirName.Data);
			string backup = Main.BackupDir(dir);
			response.ReturnCode = ReturnCodes.Sce_Save_Data_Error_Not_Found;
			if (Directory.Exists(dir) || Directory.Exists(backup))
			{
				if (Directory.Exists(dir)) Directory.Delete(dir, true);
				if (Directory.Exists(backup)) Directory.Delete(backup, true);
				response.ReturnCode = ReturnCodes.Success;
			}
		}

		public partial class DeleteRequest
		{
			public int UserId;
			public DirName DirName;
			public bool Async;
		}
	}
}
