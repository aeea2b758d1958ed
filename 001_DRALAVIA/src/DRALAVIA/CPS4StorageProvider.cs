/*
 * Runs save, load and delete requests off the main thread. Each public method wraps its request in
 * a task and enqueues it under a lock on Tasks. A dedicated worker thread runs the tasks one at a
 * time and moves finished ones to CompletedTasks. OnUpdateManager then delivers one finished
 * task's callback per update, so callbacks run on the thread that drives the manager. Adding the
 * manager initializes the SaveData library and starts the worker; removing it lets queued tasks
 * run, joins the thread, flushes callbacks and terminates the library.
 */
using System;
using Sony.PS4.SaveData;
using static Sony.PS4.SaveData.Mounting;
using static Sony.PS4.SaveData.Dialogs;
using System.Threading;
using System.Collections.Generic;

namespace DRALAVIA
{
    class CPS4StorageProvider : CDralaviaManagerBase, IStorageProvider
    {
        public CPS4StorageProvider()
        {

        }

        /// <summary>
        /// Set only after Initialize has started the worker, and cleared after Shutdown has joined
        /// it.
        /// </summary>
        public static CPS4StorageProvider Instance { get; private set; }

        /// <summary>
        /// Written by the calling thread in Shutdown and read in the worker's loop condition.
        /// </summary>
        private bool ShutdownThread = false;

        /// <summary>
        /// SaveData passes the value held at enqueue time to each new write task.
        /// </summary>
        private StorageInformationDelegate StorageInformationCallback = null;

        /// <summary>
        /// Both queues are shared between threads; each access except the final flush in Shutdown
        /// locks the queue object itself.
        /// </summary>
        private Queue<CPS4SaveGameTask> Tasks = new Queue<CPS4SaveGameTask>();
        private Queue<CPS4SaveGameTask> CompletedTasks = new Queue<CPS4SaveGameTask>();

        private System.Threading.Thread AsyncThread;

        public void SetInformationProvider(StorageInformationDelegate InStorageInformationCallback)
        {
            StorageInformationCallback = InStorageInformationCallback;
        }

        protected override void OnAddManager()
        {
            base.OnAddManager();
            Initialize();
            Instance = this;
        }

        protected override void OnRemoveManager()
        {
            base.OnRemoveManager();
            Shutdown();
            Instance = null;
        }

        private void Initialize()
        {
            // Try to initialize SaveData library
            try
            {
                // A failed or throwing initialization is only logged; the worker thread below is
                // started either way.
                var initResult = Main.Initialize(new InitSettings
                {
                    Affinity = ThreadAffinity.Core1_3
                });

                if (initResult.Initialized)
                {
                    UnityEngine.Debug.Log("SaveData Initialized ");
                    UnityEngine.Debug.Log("Plugin SDK Version : " + initResult.SceSDKVersion);
                    UnityEngine.Debug.Log("Plugin DLL Version : " + initResult.DllVersion);
                }
                else
                {
                    UnityEngine.Debug.Log("SaveData not initialized ");
                }
            }
            catch (SaveDataException E)
            {
                UnityEngine.Debug.LogException(E);
            }

            AsyncThread = new System.Threading.Thread(WorkerMethod);
            // Invariant culture on the worker keeps the String.Format calls in the log helpers
            // independent of the device locale.
            AsyncThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            AsyncThread.CurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;
            AsyncThread.Start();
        }

        private void Shutdown()
        {
            // Read by the worker between tasks; it stops once the queue is empty, so Join waits for
            // every queued task, including one blocked on a system dialog, to run once more.
            ShutdownThread = true;

            AsyncThread.Join();

            // The update loop no longer runs after removal, so deliver the remaining callbacks here.
            while (CompletedTasks.Count > 0)
            {
                CompletedTasks.Dequeue().TriggerCallbacks();
            }

            try
            {
                Main.Terminate();
            }
            catch (SaveDataException E)
            {
                UnityEngine.Debug.LogException(E);
            }
        }

        protected override void OnUpdateManager(float aTimeElapsed)
        {
            base.OnUpdateManager(aTimeElapsed);

            CPS4SaveGameTask FinishedTask = null;
            // Dequeues under the lock but invokes outside it, so a slow callback does not hold up
            // the worker handing over the next finished task.
            lock (CompletedTasks)
            {
                if (CompletedTasks.Count > 0)
                {
                    FinishedTask = CompletedTasks.Dequeue();
                }
            }

            // At most one callback per update; for example, three tasks finishing together are
            // reported over three consecutive updates.
            if (FinishedTask != null)
            {
                FinishedTask.TriggerCallbacks();
            }
        }

        private bool HasPendingTasks()
        {
            lock (Tasks)
            {
                return Tasks.Count > 0;
            }
        }

        private void WorkerMethod()
        {
            // Keeps running after Shutdown until Tasks is empty; while idle it polls through the
            // one-millisecond sleep below.
            while (!ShutdownThread || HasPendingTasks())
            {
                CPS4SaveGameTask RunningTask = null;
                lock (Tasks)
                {
                    if (Tasks.Count > 0)
                    {
                        RunningTask = Tasks.Dequeue();
                    }
                }

                if (RunningTask != null)
                {
                    // A task that is already completed is dropped here without reaching
                    // CompletedTasks, so its callback is not triggered; continue also skips the
                    // sleep.
                    if (RunningTask.Completed)
                    {
                        continue;
                    }

                    bool ExceptionEncountered = false;
                    try
                    {
                        RunningTask.DoTask();
                    }
                    catch (Exception E)
                    {
                        // A throwing task still counts as finished and goes to CompletedTasks, so
                        // its callback reports whatever result it had set before the exception.
                        System.Console.WriteLine(E.ToString());
                        ExceptionEncountered = true;
                    }

                    // Re-Add tasks that haven't completed yet and didn't trigger an exception;
                    // after Shutdown a task gets one last run, so Join cannot wait on it forever.
                    if (!RunningTask.Completed && !ExceptionEncountered)
                    {
                        // At shutdown an unfinished task is dropped here and its callback never
                        // fires.
                        if (ShutdownThread)
                        {
                            continue;
                        }
                        // Queued again at the back, so the other pending tasks run before its next
                        // attempt.
                        lock (Tasks)
                        {
                            Tasks.Enqueue(RunningTask);
                        }
                    }
                    else
                    {
                        lock (CompletedTasks)
                        {
                            CompletedTasks.Enqueue(RunningTask);
                        }
                    }
                }

                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Always returns true; the outcome arrives only through OnCompletedDelegate during a later
        /// update.
        /// </summary>
        public bool DeleteData(string SaveName, int UserIndex, Action<string, int, DeleteDataResult> OnCompletedDelegate)
        {
            CPS4DeleteSaveGameTask NewTask = new CPS4DeleteSaveGameTask(SaveName, UserIndex, OnCompletedDelegate);
            lock (Tasks)
            {
                Tasks.Enqueue(NewTask);
            }

            return true;
        }

        /// <summary>
        /// Queued in order like the other requests; the loaded bytes arrive later through the
        /// delegate.
        /// </summary>
        public bool LoadData(string SaveName, int UserIndex, Action<string, int, LoadDataResult, byte[]> OnCompletedDelegate)
        {
            CPS4ReadSaveGameTask NewTask = new CPS4ReadSaveGameTask(SaveName, UserIndex, OnCompletedDelegate);
            lock (Tasks)
            {
                Tasks.Enqueue(NewTask);
            }

            return true;
        }

        public bool SaveData(string SaveName, int UserIndex, byte[] Data, Action<string, int, SaveDataResult> OnCompletedDelegate)
        {
            // The information callback is read now, at enqueue time, so a later
            // SetInformationProvider does not affect this task.
            CPS4WriteSaveGameTask NewTask = new CPS4WriteSaveGameTask(SaveName, UserIndex, OnCompletedDelegate, StorageInformationCallback, Data);
            lock (Tasks)
            {
                Tasks.Enqueue(NewTask);
            }

            return true;
        }
    }
}
