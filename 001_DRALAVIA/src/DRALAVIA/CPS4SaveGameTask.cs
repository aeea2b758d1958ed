/*
 * Shared base for queued save-data jobs. The provider's worker calls DoTask, and TriggerCallbacks
 * reports the outcome later from the update. The helpers write tagged info and error lines to the
 * console.
 */
using System;
namespace DRALAVIA
{
    internal abstract class CPS4SaveGameTask
    {
        public string SaveName;
        public int UserIndex;

        /// <summary>
        /// Set by DoTask once its outcome is final; the worker queues again a task that returns
        /// without it.
        /// </summary>
        public bool Completed;

        public abstract void DoTask();

        public abstract void TriggerCallbacks();

        public CPS4SaveGameTask(string InSaveName, int InUserIndex)
        {
            SaveName = InSaveName;
            UserIndex = InUserIndex;
        }


        protected void Log(string Message, params object[] Format)
        {
            System.Console.WriteLine("[CPS4SaveSystem] [Info] " + String.Format(Message, Format));
        }

        protected void LogError(string Message, params object[] Format)
        {
            System.Console.WriteLine("[CPS4SaveSystem] [Error] " + String.Format(Message, Format));
        }

        protected void LogIfReturnCodeIsError(string Message, Sony.PS4.SaveData.ResponseBase response, Sony.PS4.SaveData.FunctionTypes functionType)
        {
            if (response.IsErrorCode)
            {
                LogError("Error during {0}: {1}", Message, response.ConvertReturnCodeToString(functionType));
            }
        }


    }
}
