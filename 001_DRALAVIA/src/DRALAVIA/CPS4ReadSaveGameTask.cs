/*
 * Loads one save slot on the storage provider's worker thread. DoTask mounts the directory named
 * by SaveName read-only, reads its whole Save.dat into LoadedData and records a LoadDataResult.
 * TriggerCallbacks later hands the name, index, result and bytes to the caller's delegate. A mount
 * reported as broken leads to a backup check and a system dialog. If the user confirms, an
 * existing backup is restored and the mount is tried again; with no backup, the broken save is
 * deleted and the load fails. Every request uses UserId 0; UserIndex is only logged and passed
 * back.
 */
using System;
using Sony.PS4.SaveData;
using static Sony.PS4.SaveData.Mounting;
using static Sony.PS4.SaveData.Dialogs;
using System.IO;
using static Sony.PS4.SaveData.Backups;

namespace DRALAVIA
{
    class CPS4ReadSaveGameTask : CPS4SaveGameTask
    {
        /// <summary>
        /// Invoked from TriggerCallbacks, not from DoTask, so the provider decides which thread
        /// runs it.
        /// </summary>
        private Action<string, int, LoadDataResult, byte[]> Callback;
        /// <summary>
        /// Stays NoSavedData unless a branch below sets it; a mount that still fails after the
        /// loop ends the task as Fail.
        /// </summary>
        private LoadDataResult Result = LoadDataResult.NoSavedData;
        /// <summary>
        /// Stays null unless the read reaches File.ReadAllBytes, and is handed to the callback as
        /// it is for every result.
        /// </summary>
        private byte[] LoadedData = null;

        public CPS4ReadSaveGameTask(string InSaveName, int InUserIndex, Action<string, int, LoadDataResult, byte[]> InCallback)
            : base(InSaveName, InUserIndex)
        {
            Callback = InCallback;
        }

        /// <summary>
        /// Reports Result and LoadedData as DoTask left them; the provider calls this only after
        /// the task has left its work queue.
        /// </summary>
        public override void TriggerCallbacks()
        {
            Callback(SaveName, UserIndex, Result, LoadedData);
        }

        public override void DoTask()
        {
            // A task already marked Completed does nothing, so running it again leaves its result
            // unchanged.
            if (Completed)
            {
                return;
            }

            // Every request below uses this fixed id, not UserIndex.
            int UserId = 0;
            var SglSaveDirName = new DirName { Data = SaveName };
            bool bNeedRetry = false;
            MountResponse MResponse = null;

            // Runs once, plus once more after each successful backup restore; the restore sets
            // bNeedRetry so the read-only mount is tried again on the restored data.
            do
            {
                bNeedRetry = false;
                // A fresh response for each attempt, so a retry does not see the previous
                // failure's return code.
                MResponse = new MountResponse();

                var MReq = new MountRequest
                {
                    UserId = UserId,
                    Async = false,
                    DirName = SglSaveDirName,
                    MountMode = MountModeFlags.RdOnly,
                    Blocks = 96
                };

                Log("Requesting mount for loading for {0} for UserIndex {1}", SaveName, UserIndex);

                Sony.PS4.SaveData.Mounting.Mount(MReq, MResponse);
                LogIfReturnCodeIsError("Mount for Loading", MResponse, FunctionTypes.Mount);

                // Broken data: look for a backup, ask the user through a system dialog, then
                // restore or delete depending on what was found.
                if (MResponse.ReturnCode == ReturnCodes.Sce_Save_Util_Error_Sce_Save_Data_Error_Broken)
                {
                    Log("Save game is broken. Checking for backup");
                    var CheckBackupReq = new CheckBackupRequest
                    {
                        Async = false,
                        DirName = SglSaveDirName,
                        UserId = UserId
                    };


                    var CheckBackupResponse = new Sony.PS4.SaveData.Backups.CheckBackupResponse();
                    Sony.PS4.SaveData.Backups.CheckBackup(CheckBackupReq, CheckBackupResponse);

                    bool bBackupFound = false;
                    LogIfReturnCodeIsError("Check Backup", CheckBackupResponse, FunctionTypes.Backups_CheckBackup);
                    // Any return code other than Success, error or not, counts as no backup.
                    if (CheckBackupResponse.ReturnCode == ReturnCodes.Success)
                    {
                        bBackupFound = true;
                    }

                    Log("Backup does {0}", bBackupFound ? "exist" : "not exist" );

                    Items SelectedDirectory = null;

                    // The dialog lists the save directory only when a backup exists; otherwise
                    // Items stays null.
                    if (bBackupFound)
                    {
                        SelectedDirectory = new Items()
                        {
                            DirNames = new DirName[] { SglSaveDirName },
                        };
                    }


                    // DataRestoreCheck offers to restore the found backup, while NoData is shown
                    // when there is none.
                    var MessageParam = new SystemMessageParam
                    {
                        SysMsgType = (bBackupFound) ? SystemMessageType.DataRestoreCheck : SystemMessageType.NoData
                    };

                    var Request = new OpenDialogRequest
                    {
                        Mode = DialogMode.SystemMessage,
                        SystemMessage = MessageParam,
                        Async = false,
                        UserId = UserId,
                        DispType = DialogType.SaveData,
                        Animations = new AnimationParam(Animation.On, Animation.On),
                        Items = SelectedDirectory,
                        Option = new OptionParam
                        {
                            Back = OptionBack.Disable
                        }
                    };

                    var OpenDialogResult = new OpenDialogResponse();

                    Log("Open dialog for backup");
                    Sony.PS4.SaveData.Dialogs.OpenDialog(Request, OpenDialogResult);
                    LogIfReturnCodeIsError("Open Dialog for Backup", OpenDialogResult, FunctionTypes.Dialogs_OpenDialog);
                    // If the dialog is not confirmed, the broken mount response stays and the task
                    // fails after the loop.
                    if (OpenDialogResult.Result.CallResult == DialogCallResults.Ok)
                    {
                        if (bBackupFound)
                        {
                            EmptyResponse MResetBackupResult = new EmptyResponse();
                            bool bChangeUser = false;

                            // Repeats the restore for as long as the user confirms the
                            // not-enough-space dialog; a cancel leaves the last error in
                            // MResetBackupResult.
                            do
                            {
                                bChangeUser = false;
                                var RestoreBackupRequest = new Sony.PS4.SaveData.Backups.RestoreBackupRequest
                                {
                                    Async = false,
                                    DirName = SglSaveDirName,
                                    UserId = UserId
                                };

                                Log("Restore backup");
                                MResetBackupResult = new EmptyResponse();
                                Sony.PS4.SaveData.Backups.RestoreBackup(RestoreBackupRequest, MResetBackupResult);
                                LogIfReturnCodeIsError("Restore backup", MResetBackupResult, FunctionTypes.Backups_RestoreBackup);

                                // Only a space error gets a dialog; any other restore error ends
                                // the loop and fails the task below.
                                if (MResetBackupResult.ReturnCode == ReturnCodes.Sce_Save_Data_Error_Not_Enough_Space)
                                {
                                    // Reuses Request for the space dialog. Value is the same 96
                                    // blocks that each mount here asks for, and the title comes
                                    // from the backup's params only when CheckBackup returned
                                    // them.
                                    Request = new OpenDialogRequest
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
                                            Value = 96
                                        },
                                        Option = new OptionParam { Back = OptionBack.Disable },
                                        UserId = UserId,
                                        Items = new Items { DirNames = new[] { SglSaveDirName } },
                                        NewItem = new NewItem { IconPath = "/app0/Media/StreamingAssets/SaveIcon.png", Title = (CheckBackupResponse.HasParams) ? CheckBackupResponse.Params.Title : string.Empty },
                                        ErrorCode = new ErrorCodeParam { ErrorCode = MResetBackupResult.ReturnCodeValue }
                                    };

                                    var OpenDialogResultMount = new OpenDialogResponse();
                                    Sony.PS4.SaveData.Dialogs.OpenDialog(Request, OpenDialogResultMount);

                                    if (OpenDialogResultMount.Result.CallResult == DialogCallResults.Ok)
                                    {
                                        bChangeUser = true;
                                    }
                                    LogIfReturnCodeIsError("Not Enough Space Dialog", OpenDialogResultMount, FunctionTypes.Dialogs_OpenDialog);
                                }
                            } while (bChangeUser);
                            // Example: a restore that fails for lack of space, followed by a
                            // cancelled dialog, still has IsErrorCode set and ends here as Fail.
                            if (MResetBackupResult.IsErrorCode)
                            {
                                Result = LoadDataResult.Fail;
                                Completed = true;
                                return;
                            }

                            // The restore succeeded, so go round the outer loop and mount the
                            // restored save.
                            bNeedRetry = true;
                        }
                        else
                        {
                            // With no backup but a confirmed dialog, the broken save is deleted
                            // and the load fails; an error from the delete is only logged.
                            var ResetDeleteRequest = new Sony.PS4.SaveData.Deleting.DeleteRequest
                            {
                                UserId = UserId,
                                DirName = SglSaveDirName,
                                Async = false
                            };

                            var LoadErrorDeleteResponse = new EmptyResponse();
                            Sony.PS4.SaveData.Deleting.Delete(ResetDeleteRequest, LoadErrorDeleteResponse);
                            LogIfReturnCodeIsError("Delete broken savegame", LoadErrorDeleteResponse, FunctionTypes.Deleting);
                            Result = LoadDataResult.Fail;
                            Completed = true;
                            // Done without a file
                            return;                       
                        }
                    }

                }
                else if (MResponse.ReturnCode == ReturnCodes.Sce_Save_Data_Error_Not_Found)
                {
                    // A missing save ends as NoSavedData rather than Fail and skips the dialogs
                    // entirely.
                    Log("Requested save data was not found");
                    Result = LoadDataResult.NoSavedData;
                    Completed = true;
                    return;
                }
            } while (bNeedRetry);

            // Reached for any mount error other than Not_Found, including a broken save whose
            // dialog was cancelled.
            if (MResponse.IsErrorCode)
            {
                Result = LoadDataResult.Fail;
                Completed = true;
                return;
            }

            // From here the save is mounted, and the finally block below unmounts it on every path
            // out of the try.
            var MountPoint = MResponse.MountPoint;
            var Start = DateTime.UtcNow;

            Log("Mounted for loading for {0} for UserIndex {1}", SaveName, UserIndex);

            try
            {
                // The file name is fixed, and ReadAllBytes loads the whole file into memory at
                // once.
                LoadedData = File.ReadAllBytes(MountPoint.PathName.Data + "/Save.dat");

                // An empty file counts as InvalidData, not Success.
                if (LoadedData != null && LoadedData.Length > 0)
                {
                    Result = LoadDataResult.Success;
                }
                else
                {
                    Result = LoadDataResult.InvalidData;
                }

                Log("Read {0} bytes", LoadedData != null ? LoadedData.Length.ToString() : "invalid" );
                Completed = true;
                // Returning inside the try still runs the finally, so the unmount also happens
                // after a successful read.
                return;
            }
            catch (Exception E)
            {
                // Completed and Result are left untouched here, so DoTask returns unfinished and
                // the worker queues the task again for another full attempt.
                LogError("Exception during load savegame: {0}", E.ToString());
            }
            finally
	        {
                // Backup is false for this read-only unmount, unlike the write task's unmount.
                var UnmountRequest = new UnmountRequest
                {
                    MountPointName = MountPoint.PathName,
                    Backup = false,
                    UserId = UserId,
                    Async = false,

                };

                var UnmountResult = new EmptyResponse();
                var Dif = DateTime.UtcNow - Start;
                
                Log("Unmount {0} with UserId {1} after {2} seconds.", SaveName, UserIndex, Dif.TotalSeconds);

                Sony.PS4.SaveData.Mounting.Unmount(UnmountRequest, UnmountResult);
                // A failed unmount is only logged and does not change Result.
                if (UnmountResult.IsErrorCode)
                {
                    LogError("Failed to unmount {0} with UserId {1}: {2}", SaveName, UserIndex, UnmountResult.ConvertReturnCodeToString(FunctionTypes.Mounting_Unmount));
                }
                else
                {
                    Log("Unmount completed {0} with UserId {1}.", SaveName, UserIndex);
                }
            }


        }
    }
}
