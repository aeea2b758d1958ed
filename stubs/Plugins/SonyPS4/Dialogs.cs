// Stand-in for Sony's PS4 SaveData Dialogs (outside code): every dialog is answered at once with
// StandInAnswer, OK unless a test sets another answer.
namespace Sony.PS4.SaveData
{
	public static partial class Dialogs
	{
		public static DialogCallResults StandInAnswer = DialogCallResults.Ok;

		/// <summary>
		/// Every request field is ignored, UserId and Async included.
		/// </summary>
		public static void OpenDialog(OpenDialogRequest request, OpenDialogResponse response)
		{
			response.Result = new DialogResult { CallResult = StandInAnswer };
			response.ReturnCode = ReturnCodes.Success;
		}

		public partial class OpenDialogRequest
		{
			public bool Async;
			public AnimationParam Animations;
			public DialogType DispType;
			public DialogMode Mode;
			public SystemMessageParam SystemMessage;
			public OptionParam Option;
			public int UserId;
			public Items Items;
			public NewItem NewItem;
			public ErrorCodeParam ErrorCode;
		}

		public partial class OpenDialogResponse : ResponseBase
		{
			public DialogResult Result;
		}

		public partial class DialogResult
		{
			public DialogCallResults CallResult;
		}

		public enum DialogCallResults
		{
			Ok, UserCanceled
		}

		public partial class AnimationParam
		{
			public Animation UserOK;
			public Animation UserCancel;

			public AnimationParam()
			{
			}

			public AnimationParam(Animation userOK, Animation userCancel)
			{
				UserOK = userOK;
				UserCancel = userCancel;
			}
		}

		public enum Animation
		{
			On
		}

		public enum DialogType
		{
			Common, SaveData
		}

		public enum DialogMode
		{
			SystemMessage
		}

		public partial class SystemMessageParam
		{
			public SystemMessageType SysMsgType;
			public ulong Value;
		}

		public enum SystemMessageType
		{
			DataRepair, NoSpaceContinuable, DataRestoreCheck, NoData
		}

		public partial class OptionParam
		{
			public OptionBack Back;
		}

		public enum OptionBack
		{
			Disable
		}

		public partial class Items
		{
			public DirName[] DirNames;
		}

		public partial class NewItem
		{
			public string IconPath;
			public string Title;
		}

		public partial class ErrorCodeParam
		{
			public int ErrorCode;
		}
	}
}
