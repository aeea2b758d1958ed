using System;
using Sony.PS4.SaveData;

namespace DRALAVIA
{
    /// <summary>
    /// Deletes one save directory in a single DoTask call and reports the outcome through
    /// TriggerCallbacks on the update loop.
    /// </summary>
    class CPS4DeleteSaveGameTask : CPS4SaveGameTask
    {
        private Action<string, int, DeleteDataResult> Callback;
        /// <summary>
        /// Stays AccessError unless the delete call succeeds.
        /// </summary>
        private DeleteDataResult Result = DeleteDataResult.AccessError;

        public CPS4DeleteSaveGameTask(string InSaveName, int InUserIndex, Action<string, int, DeleteDataResult> InCallback)
            : base(InSaveName, InUserIndex)
        {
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

            // User id 0, as in the read and write tasks.
            var DelReq = new Sony.PS4.SaveData.Deleting.DeleteRequest
            {
                UserId = 0,
                DirName = new DirName { Data = SaveName },
                Async = false
            };

            var DeleteResult = new EmptyResponse();
            Sony.PS4.SaveData.Deleting.Delete(DelReq, DeleteResult);
            LogIfReturnCodeIsError("Delete Save", DeleteResult, FunctionTypes.Deleting);
            if (!DeleteResult.IsErrorCode)
            {
                Result = DeleteDataResult.NoError;
                Log("Deleted {0} with UserId {1}.", SaveName, UserIndex);
            }

            Completed = true;
        }
    }
}
