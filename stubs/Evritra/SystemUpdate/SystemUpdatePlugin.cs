// Stand-in for the vendor's system update plugin: task ids and cancelling the FRETool task that runs under one.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Evritra.Modern.Plugins.SystemUpdatePlugin
{
    /// <summary>
    /// Hands out task ids and keeps the tasks that run under them (with their app id) until they end.
    /// </summary>
    public class TaskManager
    {
        private static readonly TaskManager instance = new TaskManager();
        private readonly object sync = new object();
        private readonly Dictionary<Guid, KeyValuePair<string, CancellationTokenSource>> running = new Dictionary<Guid, KeyValuePair<string, CancellationTokenSource>>();

        public static TaskManager GetInstance()
        {
            return instance;
        }

        public Guid GenerateGUID()
        {
            return Guid.NewGuid();
        }

        /// <summary>
        /// Records a starting task; false when the id, or another task for the same app, is running.
        /// </summary>
        internal bool TryStart(Guid taskId, string appId, CancellationTokenSource cancellation)
        {
            lock (sync)
            {
                if (running.ContainsKey(taskId))
                {
                    return false;
                }
                foreach (var task in running.Values)
                {
                    if (string.Equals(task.Key, appId, StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }
                running.Add(taskId, new KeyValuePair<string, CancellationTokenSource>(appId, cancellation));
                return true;
            }
        }

        internal void Finish(Guid taskId)
        {
            lock (sync)
            {
                running.Remove(taskId);
            }
        }

        internal bool Cancel(Guid taskId)
        {
            lock (sync)
            {
                KeyValuePair<string, CancellationTokenSource> task;
                if (!running.TryGetValue(taskId, out task))
                {
                    return false;
                }
                task.Value.Cancel();
                return true;
            }
        }
    }

    public class SUPluginAgent
    {
        private static readonly SUPluginAgent instance = new SUPluginAgent();

        public static SUPluginAgent GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Cancels the running task with this id; false when none runs under it.
        /// </summary>
        public Task<bool> CancelTask(Guid taskId)
        {
            return Task.FromResult(TaskManager.GetInstance().Cancel(taskId));
        }
    }
}
