/*
 * Writes one save slot on the worker thread. DoTask asks StorageInformationCallback for the title,
 * subtitle and description, then mounts the directory named by SaveName with create and read-write
 * flags. It writes DataToWrite as Save.dat, sets the title parameters and icon, and unmounts with
 * a backup requested. Broken data, an existing directory and a lack of space are each handled
 * before the write, two of them through system dialogs. Result starts at Failed and becomes
 * Success only when both the write and the unmount succeed; TriggerCallbacks reports it later.
 */
using System;
using Sony.PS4.SaveData;
using static Sony.PS4.SaveData.Mounting;
using static Sony.PS4.SaveData.Dialogs;
using System.IO;

namespace DRALAVIA
{
    class CPS4WriteSaveGameTask : CPS4SaveGameTask
    {
        /// <summary>
        /// Called three times at the start of DoTask, once for each text shown for the save. A null
        /// delegate throws there, and the worker then reports the task with Result still Failed.
        /// </summary>
        private StorageInformationDelegate StorageInformationCallback;

        private System.Action<string, int, SaveDataResult> Callback;

        /// <summary>
        /// Keeps the caller's array reference, so the bytes written are those the array holds when
        /// DoTask runs.
        /// </summary>
        private byte[] DataToWrite;
        /// <summary>
        /// Starts as Failed, so every early return reports failure without setting it.
        /// </summary>
        private SaveDataResult Result = SaveDataResult.Failed;


        public CPS4WriteSaveGameTask(string InSaveName, int InUserIndex, Action<string, int, SaveDataResult> InCallback, StorageInformationDelegate InStorageInformationCallback, byte[] Data)
            :  base(InSaveName, InUserIndex)
        {
            StorageInformationCallback = InStorageInformationCallback;
            DataToWrite = Data;
            Callback = InCallback;
        }


        public override void TriggerCallbacks()
        {
            Callback(SaveName, UserIndex, Result);
        }


        public override void DoTask()
        {
            if (Completed)
            {
                return;
            }
            
            int UserId = 0;
            var SglSaveParams = new Sony.PS4.SaveData.SaveDataParams
            {
                Title = StorageInformationCallback(SaveName, UserIndex, PS4StorageDetail.Title, DataToWrite),
                SubTitle = StorageInformationCallback(SaveName, UserIndex, PS4StorageDetail.SubTitle, DataToWrite),
                Detail = StorageInformationCallback(SaveName, UserIndex, PS4StorageDetail.Description, DataToWrite),
                UserParam = 0
            };

            var SglSaveDirName = new DirName { Data = SaveName };

            // One response object is reused by every mount attempt, including the second mount for
            // an existing save.
            var MResponse = new MountResponse();
            // Reset after each mount call, so the logged duration covers only the time the save
            // stayed mounted.
            var Start = DateTime.UtcNow;
            bool bNeedRetry = false;

            // Loops again only after a broken save has been deleted or the user has confirmed the
            // not-enough-space dialog.
            do
            {
                bNeedRetry = false;
                var MReq = new MountRequest
                {
                    UserId = UserId,
                    Async = false
                };

                MReq.DirName = SglSaveDirName;
                // Create plus RdWr first tries to make a new directory; an existing one comes back
                // as Exists and is handled below.
                MReq.MountMode = MountModeFlags.Create | MountModeFlags.RdWr;
                MReq.Blocks = 96;

                Sony.PS4.SaveData.Mounting.Mount(MReq, MResponse);
                Start = DateTime.UtcNow;
                LogIfReturnCodeIsError("Mount for Save", MResponse, FunctionTypes.Mount);

                if (MResponse.ReturnCode == ReturnCodes.Sce_Save_Data_Error_Save_Data_Broken)
                {
                    // The repair dialog names the save by the title the information callback
                    // returned.
                    var Request = new OpenDialogRequest
                    {
                        Async = false,
                        Animations = new AnimationParam
                        {
                            UserCancel = Animation.On,
                            UserOK = Animation.On
                        },
                        DispType = DialogType.Common,
                        Mode = DialogMode.SystemMessage,
                        SystemMessage = new SystemMessageParam
                        {
                            SysMsgType = SystemMessageType.DataRepair
                        },
                        Option = new OptionParam { Back = OptionBack.Disable },
                        UserId = UserId,
                        Items = new Items { DirNames = new[] { SglSaveDirName } },
                        NewItem = new NewItem { IconPath = "/app0/Media/StreamingAssets/SaveIcon.png", Title = SglSaveParams.Title },
                        ErrorCode = new ErrorCodeParam { ErrorCode = MResponse.ReturnCodeValue }
                    };

                    var OpenDialogResult = new OpenDialogResponse();
                    Sony.PS4.SaveData.Dialogs.OpenDialog(Request, OpenDialogResult);
                    LogIfReturnCodeIsError("Broken Save Game Dialog", OpenDialogResult, FunctionTypes.Dialogs_OpenDialog);
                    if (OpenDialogResult.Result.CallResult == DialogCallResults.Ok)
                    {
                        var DelReq = new Sony.PS4.SaveData.Deleting.DeleteRequest
                        {
                            UserId = UserId,
                            DirName = SglSaveDirName,
                            Async = false
                        };

                        var RemakeSaveDeleteResult = new EmptyResponse();
                        Sony.PS4.SaveData.Deleting.Delete(DelReq, RemakeSaveDeleteResult);
                        LogIfReturnCodeIsError("Delete broken Save", RemakeSaveDeleteResult, FunctionTypes.Deleting);
                        if (!RemakeSaveDeleteResult.IsErrorCode)
                        {
                            // Success
                            bNeedRetry = true;
                            // In a do-while, continue jumps to the while test, so bNeedRetry must
                            // already be true here, or the loop would end with the broken-data
                            // error still in MResponse.
                            continue;
                        }
                    }

                    // Result is already set
                    // Done without a file
                }
                else if (MResponse.ReturnCode == ReturnCodes.Sce_Save_Data_Error_Exists)
                {
                    // For an existing save, mount again without Create. There is no further retry,
                    // so an error here ends the task through the check after the loop.
                    MReq.MountMode = MountModeFlags.RdWr;
                    Sony.PS4.SaveData.Mounting.Mount(MReq, MResponse);
                    Start = DateTime.UtcNow;
                    LogIfReturnCodeIsError("ReMount for Save for existing save", MResponse, FunctionTypes.Mount);
                }
                else if (MResponse.ReturnCode == ReturnCodes.Sce_Save_Data_Error_Not_Enough_Space)
                {
                    // Value carries the block count the mount reported as required.
                    var Request = new OpenDialogRequest
                    {
                        Async = false,
                        Animations = new AnimationParam
                        {
                            UserCancel = Animation.On,
                            UserOK = Animation.On
                        },
                        DispType = DialogType.Common,
                        Mode = DialogMode.SystemMessage,
                        SystemMessage = new SystemMessageParam
                        {
                            SysMsgType = SystemMessageType.NoSpaceContinuable,
                            Value = MResponse.RequiredBlocks
                        },
                        Option = new OptionParam { Back = OptionBack.Disable },
                        UserId = UserId,
                        Items = new Items { DirNames = new[] { SglSaveDirName } },
                        NewItem = new NewItem { IconPath = "/app0/Media/StreamingAssets/SaveIcon.png", Title = SglSaveParams.Title },
                        ErrorCode = new ErrorCodeParam { ErrorCode = MResponse.ReturnCodeValue }
                    };

                    var OpenDialogResultMount = new OpenDialogResponse();
                    Sony.PS4.SaveData.Dialogs.OpenDialog(Request, OpenDialogResultMount);
                    LogIfReturnCodeIsError("Not Enough Space Dialog", OpenDialogResultMount, FunctionTypes.Dialogs_OpenDialog);

                    if (OpenDialogResultMount.Result.CallResult == DialogCallResults.Ok)
                    {
                        // The retry mounts with the same Create flags.
                        bNeedRetry = true;
                        // Continue
                    }
                    else
                    {
                        Completed = true;
                        Result = SaveDataResult.Failed;
                        return;
                    }
                }
            } while (bNeedRetry);

            // Catches every mount failure not handled above, such as a cancelled repair dialog or
            // a failed delete, and leaves Result at Failed.
            if (MResponse.IsErrorCode)
            {
                Completed = true;
                return;
            }
            // From here the directory is mounted, and the finally block unmounts it whether or not
            // the write throws.
            var MountPoint = MResponse.MountPoint;
            bool bWriteFailed = false;

            try
            {
                // File.Create replaces any existing Save.dat, so the new bytes overwrite the old
                // save instead of being appended.
                using (var StreamOfFile = File.Create(MountPoint.PathName.Data + "/Save.dat"))
                {
                    StreamOfFile.Write(DataToWrite, 0, DataToWrite.Length);
                }

                // The title, subtitle and description are applied to the mounted save after the
                // data has been written.
                var Request = new Sony.PS4.SaveData.Mounting.SetMountParamsRequest
                {
                    UserId = UserId,
                    MountPointName = MountPoint.PathName,
                    Async = false
                };
                Request.Params = SglSaveParams;
                var SetMountParamsResult = new EmptyResponse();
                Sony.PS4.SaveData.Mounting.SetMountParams(Request, SetMountParamsResult);
                LogIfReturnCodeIsError("Set Mount Parameters", SetMountParamsResult, FunctionTypes.Mounting_SetMountParams);

                var SaveIconRequest = new Sony.PS4.SaveData.Mounting.SaveIconRequest
                {
                    UserId = UserId,
                    MountPointName = MountPoint.PathName,
                    IconPath = "/app0/Media/StreamingAssets/SaveIcon.png",
                    Async = false
                };

                var SetIconResult = new EmptyResponse();
                Sony.PS4.SaveData.Mounting.SaveIcon(SaveIconRequest, SetIconResult);
                LogIfReturnCodeIsError("Save Icon", SetIconResult, FunctionTypes.Mounting_SaveIcon);
            }
            catch (Exception E)
            {
                // The unmount still runs, but the task keeps Result at Failed.
                LogError("Failed to write file: {0}", E.ToString());
                bWriteFailed = true;
                // Don't stop

            }
            finally
            {
                // This unmount requests a backup, unlike the read task's unmount.
                var Request = new UnmountRequest
                {
                    MountPointName = MountPoint.PathName,
                    Backup = true,
                    UserId = UserId,
                    Async = false,

                };
                var UnmountResult = new EmptyResponse();
                var UnmountStart = DateTime.UtcNow;
                var Dif = UnmountStart - Start;

                Log("Unmount {0} with UserId {1} after {2} seconds.", SaveName, UserIndex, Dif.TotalSeconds);

                Sony.PS4.SaveData.Mounting.Unmount(Request, UnmountResult);
                LogIfReturnCodeIsError("Unmount after save", UnmountResult, FunctionTypes.Mounting_Unmount);
                if (!UnmountResult.IsErrorCode && !bWriteFailed)
                {
                    // Success needs the write and the unmount; errors from the title parameters or
                    // icon steps are logged but do not change it.
                    Result = SaveDataResult.Success;
                    Log("Unmount completed {0} with UserId {1}.", SaveName, UserIndex);
                }
            }

            // Every path that reaches here marks the task done, so the worker moves it to
            // CompletedTasks even when the write failed.
            Completed = true;
            return;
        }
    }
}
