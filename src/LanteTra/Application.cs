using System;
using System.Collections.Generic;
using UnityEngine;

using LanteTra.Develop;

namespace LanteTra
{
    /// <summary>
    /// The game's side of the application: the per-frame driver MainLoop calls, the registered
    /// IUpdatableObjects, the application's own before/after update queues, focus, clocks,
    /// restart and close.
    /// One UpdateCycle runs: the before-update queue, every object's BeforeUpdate,
    /// Environment.UpdateCicle, every object's AfterUpdate, then the after-update queue.
    /// </summary>
    public static class Application
    {
        static readonly List<IUpdatableObject> updatables = new List<IUpdatableObject>(64);
        static IUpdatableObject[] updateSnapshot = new IUpdatableObject[0];
        static bool updatablesChanged;

        static Queue<Action> executeAfterUpdate = new Queue<Action>(20);
        static Queue<Action> executeBeforeUpdate = new Queue<Action>(20);

        static bool focused = true;
        static bool closed;

        /// <summary>
        /// Raised with the new state when the application gains or loses focus (pause counts
        /// as losing it). A repeated report of the same state is not raised again.
        /// </summary>
        public static event Action<bool> applicationFocusChanged;

        /// <summary>
        /// Raised once by Close, before the application quits.
        /// </summary>
        public static event Action applicationClosed;

        /// <summary>
        /// Raised by PrepareToRestert, before the environments are removed, so static state of
        /// the old session can be released.
        /// </summary>
        public static event Action onApplicationRestartPreparing;

        /// <summary>
        /// This device's clock in whole seconds since 1970-01-01 UTC.
        /// </summary>
        public static int localTime
        {
            get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
        }

        /// <summary>
        /// The latest server timestamp (seconds) seen in server answers; 0 until one arrives.
        /// </summary>
        public static int serverTime
        {
            get;
            set;
        }

        public static bool focus
        {
            get { return focused; }
        }

        public static void RegisterUpdatableObject(IUpdatableObject obj)
        {
            if (obj == null || updatables.Contains(obj))
            {
                return;
            }
            updatables.Add(obj);
            updatablesChanged = true;
        }

        /// <summary>
        /// Safe while the objects are being updated: a removed object gets no further call in
        /// this frame.
        /// </summary>
        public static void RemoveUpdatableObject(IUpdatableObject obj)
        {
            if (updatables.Remove(obj))
            {
                updatablesChanged = true;
            }
        }

        public static bool IsRegistered(IUpdatableObject obj)
        {
            return updatables.Contains(obj);
        }

        /// <summary>
        /// Safe from any thread: the sockets' callbacks (ServerAPI, ServerConnection) queue work here.
        /// </summary>
        public static void ExecuteAfterUpdate(Action routine)
        {
            lock (executeAfterUpdate)
            {
                executeAfterUpdate.Enqueue(routine);
            }
        }

        public static void ExecuteBeforeUpdate(Action routine)
        {
            lock (executeBeforeUpdate)
            {
                executeBeforeUpdate.Enqueue(routine);
            }
        }

        public static void UpdateCycle(float deltaTime)
        {
            RunQueue(executeBeforeUpdate, "Application before update routine");

            // The server API connection hands its received answers and events to the game here.
            LanteTra.Network.ServerApi.ServerAPI.UpdateActive();

            var list = GetSnapshot();
            for (int i = 0; i < list.Length; i++)
            {
                var obj = list[i];
                if (updatablesChanged && !updatables.Contains(obj))
                {
                    continue;
                }
                try
                {
                    obj.BeforeUpdate(deltaTime);
                }
                catch (Exception e)
                {
                    DevTools.Report("BeforeUpdate exception " + obj.ToString() + ": " + e.Message, e.StackTrace, ReportLevel.error);
                }
            }

            try
            {
                Environment.UpdateCicle();
            }
            catch (Exception e)
            {
                DevTools.Report("Environment update exception: " + e.Message, e.StackTrace, ReportLevel.error);
            }

            list = GetSnapshot();
            for (int i = 0; i < list.Length; i++)
            {
                var obj = list[i];
                if (updatablesChanged && !updatables.Contains(obj))
                {
                    continue;
                }
                try
                {
                    obj.AfterUpdate(deltaTime);
                }
                catch (Exception e)
                {
                    DevTools.Report("AfterUpdate exception " + obj.ToString() + ": " + e.Message, e.StackTrace, ReportLevel.error);
                }
            }

            RunQueue(executeAfterUpdate, "Application after update routine");
        }

        static IUpdatableObject[] GetSnapshot()
        {
            if (updatablesChanged)
            {
                updateSnapshot = updatables.ToArray();
                updatablesChanged = false;
            }
            return updateSnapshot;
        }

        /// <summary>
        /// Routines queued while the queue drains run on the next frame.
        /// </summary>
        static void RunQueue(Queue<Action> queue, string title)
        {
            int count;
            lock (queue)
            {
                count = queue.Count;
            }
            while (count > 0)
            {
                count--;
                Action routine;
                lock (queue)
                {
                    routine = queue.Dequeue();
                }
                try
                {
                    if (routine != null)
                    {
                        routine();
                    }
                }
                catch (Exception e)
                {
                    DevTools.Report(title + ": " + e.Message, e.StackTrace, ReportLevel.error);
                }
            }
        }

        public static void SetFocusState(bool focusState)
        {
            if (focused == focusState)
            {
                return;
            }
            focused = focusState;
            if (applicationFocusChanged != null)
            {
                applicationFocusChanged(focusState);
            }
        }

        public static void OpenURL(string url)
        {
            UnityEngine.Application.OpenURL(url);
        }

        /// <summary>
        /// Tells the subscribers, then quits. Only the first call acts.
        /// </summary>
        public static void Close()
        {
            if (closed)
            {
                return;
            }
            closed = true;
            if (applicationClosed != null)
            {
                try
                {
                    applicationClosed();
                }
                catch (Exception e)
                {
                    DevTools.Report("Application closed handler exception: " + e.Message, e.StackTrace, ReportLevel.error);
                }
            }
            UnityEngine.Application.Quit();
        }

        /// <summary>
        /// Restarts the game inside the running application, after this frame's update:
        /// onApplicationRestartPreparing is raised, every environment is removed, onPrepared runs
        /// (it may save and Close instead), and unless the application was closed the game starts
        /// again from the Initialization environment, as MainLoop.Start does.
        /// </summary>
        public static void PrepareToRestert(Action onPrepared)
        {
            ExecuteAfterUpdate(() =>
            {
                if (onApplicationRestartPreparing != null)
                {
                    foreach (Action handler in onApplicationRestartPreparing.GetInvocationList())
                    {
                        try
                        {
                            handler();
                        }
                        catch (Exception e)
                        {
                            DevTools.Report("Restart preparing handler exception: " + e.Message, e.StackTrace, ReportLevel.error);
                        }
                    }
                }

                if (Environment.current != null)
                {
                    Environment.RemoveManager();
                }

                if (onPrepared != null)
                {
                    onPrepared();
                }

                if (!closed)
                {
                    Debug.Log("Application restart");
                    Environment.PushEnvironment(new DB.Environments.Initialization());
                }
            });
        }
    }
}
