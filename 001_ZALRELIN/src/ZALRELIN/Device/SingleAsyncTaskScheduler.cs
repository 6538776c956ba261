/*
 * Runs queued asynchronous tasks one at a time in a single drain loop. Start posts StartWorker to
 * the thread pool, which queues the task under syncRoot and then runs DoStartSchedule on that pool
 * thread; DoStartSchedule dequeues tasks in order and starts each with synchronous true, so the
 * next begins only after StartByScheduler returns. workingTask exposes the running task to Clear,
 * CancelWorking and Find, and isScheduling keeps a second drain loop from starting while one runs.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace ZALRELIN.Device
{
    /// <summary>
    /// This scheduler can only schedule/run one async task at a time.
    /// </summary>
    public class SingleAsyncTaskScheduler : IAsyncTaskScheduler
    {
        #region fields
        private Queue<ISchedulableAsyncTask> taskQueue;
        /// <summary>
        /// Set only while DoStartSchedule is inside StartByScheduler, null otherwise.
        /// </summary>
        private ISchedulableAsyncTask workingTask;
        private int suspendCount;
        private bool isScheduling;
        private object syncRoot = new object();
        #endregion

        #region constructors
        #endregion

        #region IAsyncTaskScheduler members

        public void Clear()
        {
            lock (this.syncRoot)
            {
                if (this.taskQueue != null)
                {
                    if (this.taskQueue.Count > 0)
                    {
                        this.taskQueue.Clear();
                    }
                }
                if (this.workingTask != null)
                {
                    this.workingTask.Cancel();
                }
            }
        }

        public void Suspend()
        {
            this.suspendCount++;
        }

        /// <summary>
        /// Suspend calls nest, so each needs its own Resume. At zero, StartSchedule(false) posts a
        /// drain loop to the thread pool and returns whether the queue held tasks then.
        /// </summary>
        public bool Resume()
        {
            this.suspendCount--;
            if (this.suspendCount == 0)
            {
                return StartSchedule(false);
            }
            return false;
        }

        public void CancelWorking()
        {
            lock (this.syncRoot)
            {
                if (this.workingTask != null)
                {
                    this.workingTask.Cancel();
                }
            }
        }

        /// <summary>
        /// Queues without a duplicate check and without scheduling; Start uses this while
        /// suspended, so the task waits for the final Resume.
        /// </summary>
        public bool Add(ISchedulableAsyncTask task)
        {
            bool existed = false;
            if (!task.IsCancelled)
            {
                lock (this.syncRoot)
                {
                    if (task.AddToSchedule(this))
                    {
                        if (this.taskQueue == null)
                            this.taskQueue = new Queue<ISchedulableAsyncTask>();
                        this.taskQueue.Enqueue(task);
                        existed = true;
                    }
                }
            }
            return existed;
        }

        /// <summary>
        /// Rebuilds the queue without any reference-equal entries, keeping the rest in order; true
        /// when at least one was dropped. The running task is untouched.
        /// </summary>
        public bool Remove(ISchedulableAsyncTask task)
        {
            bool removed = false;
            lock (this.syncRoot)
            {
                if (this.taskQueue != null)
                {
                    if (this.taskQueue.Count > 0)
                    {
                        ISchedulableAsyncTask[] waitingList = this.taskQueue.ToArray();
                        this.taskQueue.Clear();
                        foreach (ISchedulableAsyncTask item in waitingList)
                        {
                            if (item != task)
                            {
                                this.taskQueue.Enqueue(item);
                            }
                        }
                        removed = waitingList.Length > this.taskQueue.Count;
                    }
                }
            }
            return removed;
        }

        /// <summary>
        /// Checks the running task first, then waiting tasks in queue order; tasks not of type T
        /// are skipped and pred runs under syncRoot.
        /// </summary>
        public T Find<T>(Predicate<T> pred)
            where T : class, ISchedulableAsyncTask
        {
            lock (this.syncRoot)
            {
                T t = this.workingTask as T;
                if (t != null && pred(t))
                {
                    return t;
                }
                if (this.taskQueue != null)
                {
                    foreach (ISchedulableAsyncTask task in this.taskQueue)
                    {
                        t = task as T;
                        if (t != null && pred(t))
                        {
                            return t;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true for any task not cancelled, before it is queued; AddToSchedule is consulted
        /// later, on a pool thread, in StartWorker.
        /// </summary>
        public bool Start(ISchedulableAsyncTask task)
        {
            bool started = false;
            if (!task.IsCancelled)
            {
                started = true;
                if (this.suspendCount > 0)
                {
                    Add(task);
                }
                else
                {
                    ThreadPool.QueueUserWorkItem(this.StartWorker, task);
                }
            }
            return started;
        }

        void StartWorker(object state)
        {
            ISchedulableAsyncTask item = (ISchedulableAsyncTask)state;
            lock (this.syncRoot)
            {
                if (item.AddToSchedule(this))
                {
                    if (this.taskQueue == null)
                        this.taskQueue = new Queue<ISchedulableAsyncTask>();
                    if (item != null)
                    {
                        // Prevents a second queue entry when the same task is started again before
                        // it runs.
                        if (!this.taskQueue.Contains(item))
                        {
                            this.taskQueue.Enqueue(item);
                        }
                    }
                }
            }
            // The queue runs outside the lock, so Add, Clear and CancelWorking are not held up by
            // the running task.
            if (this.suspendCount == 0)
            {
                bool b = StartSchedule(true);
            }
        }
        /// <summary>
        /// Posts DoStartSchedule to the thread pool so the drain loop runs off the caller's thread.
        /// </summary>
        private void AsyncStartSchedule(bool synchronous)
        {
            bool ok = ThreadPool.QueueUserWorkItem(this.DoStartSchedule, synchronous);
        }

        void DoStartSchedule(object state)
        {
            // Checked and set under the lock, so two threads cannot both start scheduling.
            lock (this.syncRoot)
            {
                if (this.isScheduling || this.suspendCount != 0)
                {   //you can not start while you are scheduling.
                    return;
                }

                this.isScheduling = true;
            }

            try
            {
                ISchedulableAsyncTask task = null;
                while(true)
                {
                    lock (this.syncRoot)
                    {
                        if (this.taskQueue != null && this.taskQueue.Count > 0)
                        {
                            task = this.taskQueue.Dequeue();
                        }
                        else
                        {
                            break;
                        }
                    }

                    // Cancelled tasks are dequeued and dropped; since StartByScheduler gets
                    // synchronous true, the loop waits for each task before taking the next.
                    if (task != null && !task.IsCancelled)
                    {
                        this.workingTask = task;
                        bool started = task.StartByScheduler(this, true);
                        this.workingTask = null;                        
                    }
                }
            }
            finally
            {
                // Reset in finally so a task that throws does not leave every later drain refused.
                this.isScheduling = false;
            }
        }

        /// <summary>
        /// start schedule.
        /// </summary>
        public bool StartSchedule(bool synchronous)
        {
            // Read before anything runs: true means the queue held tasks at the call, not that
            // they ran; two queued tasks later found cancelled still give true.
            bool workDone = this.taskQueue != null && this.taskQueue.Count > 0;
            //start as many works as possible
            if (synchronous)
            {
                DoStartSchedule(null);
            }
            else
            {
                AsyncStartSchedule(synchronous);
            }

            return workDone;
        }

        /// <summary>
        /// Runs DoStartSchedule on the calling thread; while a drain loop is active, isScheduling
        /// makes this return at once and that loop takes the next task.
        /// </summary>
        public void OnTaskCompleted(ISchedulableAsyncTask task)
        {
            DoStartSchedule(null);
        }
        #endregion
    }
}
