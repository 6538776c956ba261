/*
 * Runs queued asynchronous tasks with at most maxParallelTaskCount in flight at once. Add and
 * Start put tasks on a FIFO queue; StartSchedule moves them into workingTasks until the limit is
 * reached, and OnTaskCompleted frees a slot and calls StartSchedule again, so the queue drains as
 * tasks finish. The queue, working list and working count are changed under syncRoot. Suspend and
 * Resume nest, and nothing is scheduled until every Suspend is matched by a Resume.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Asynchronize task scheduling.
    /// </summary>
    public class AsyncTaskParallelScheduler : IParallelAsyncTaskScheduler
    {
        #region fields
        /// <summary>
        /// The setter of MaxParallelTaskCount keeps this between 1 and 99; the constructor stores
        /// its argument as given.
        /// </summary>
        private int maxParallelTaskCount;
        private Queue<ISchedulableAsyncTask> taskQueue;
        private List<ISchedulableAsyncTask> workingTasks;
        /// <summary>
        /// Incremented in StartSchedule and decremented in OnTaskCompleted with Interlocked, and
        /// compared with maxParallelTaskCount to decide whether another task may start.
        /// </summary>
        private int workingTaskCount;
        private int suspendCount;
        /// <summary>
        /// True during the StartSchedule loop so that a nested call, such as one from
        /// OnTaskCompleted while a task is starting, returns false rather than re-entering the
        /// loop.
        /// </summary>
        private bool isScheduling;
        private object syncRoot = new object();
        #endregion

        #region constructors

        public AsyncTaskParallelScheduler(int maxParallelTaskCount)
        {
            this.maxParallelTaskCount = maxParallelTaskCount;
        }
        #endregion

        #region IAsyncTaskScheduler members

        /// <summary>
        /// Waiting tasks are dropped and working tasks are asked to cancel; working tasks stay
        /// listed and counted until OnTaskCompleted removes them.
        /// </summary>
        public void Clear()
        {
            lock (syncRoot)
            {
                if (taskQueue != null)
                {
                    if (taskQueue.Count > 0)
                    {
                        taskQueue.Clear();
                    }
                }
                if (workingTasks != null)
                {
                    foreach (ISchedulableAsyncTask task in this.workingTasks)
                    {
                        task.Cancel();
                    }
                }
            }
        }

        public void Suspend()
        {
            this.suspendCount++;
        }

        /// <summary>
        /// Two Suspend calls need two Resume calls. At zero, StartSchedule(false) fills free slots;
        /// its result is true only for a synchronous run.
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
            lock (syncRoot)
            {
                if (workingTasks != null)
                {
                    foreach (ISchedulableAsyncTask task in this.workingTasks)
                    {
                        task.Cancel();
                    }
                }
            }
        }

        /// <summary>
        /// Queues the task only if it is not cancelled and AddToSchedule(this) accepts it; there is
        /// no duplicate check and no scheduling, so it waits for Start, Resume or a completion.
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
        /// Rebuilds the queue without every reference-equal entry, keeping the rest in order: queue
        /// [a, b, a] minus a becomes [b], and 3 &gt; 1 returns true.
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
        /// Tasks that are not of type T are passed over; the predicate sees only T.
        /// </summary>
        public T Find<T>(Predicate<T> pred)
            where T : class, ISchedulableAsyncTask
        {
            // Working tasks are searched before waiting ones, the first match wins, and pred runs
            // while syncRoot is held.
            lock (this.syncRoot)
            {
                if (this.workingTasks != null)
                {
                    foreach (ISchedulableAsyncTask task in this.workingTasks)
                    {
                        T t = task as T;
                        if (t != null && pred(t))
                        {
                            return t;
                        }
                    }
                }
                if (this.taskQueue != null)
                {
                    foreach (ISchedulableAsyncTask task in this.taskQueue)
                    {
                        T t = task as T;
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
        /// Unlike Add, skips the enqueue if the task is already waiting, then schedules unless
        /// suspended.
        /// </summary>
        public bool Start(ISchedulableAsyncTask task)
        {
            bool started = false;
            if (!task.IsCancelled)
            {
                lock (this.syncRoot)
                {
                    if (task.AddToSchedule(this))
                    {
                        if (this.taskQueue == null)
                            this.taskQueue = new Queue<ISchedulableAsyncTask>();
                        if (task != null)
                        {
                            if (!this.taskQueue.Contains(task))
                            {
                                this.taskQueue.Enqueue(task);
                            }
                        }
                    }
                    // StartSchedule takes syncRoot again while it is held here, which works
                    // because Monitor locks are re-entrant on one thread.
                    if (this.suspendCount == 0)
                    {
                        started = StartSchedule(false);
                    }
                }
            }
            return started;
        }

        /// <summary>
        /// start schedule
        /// </summary>
        public bool StartSchedule(bool synchronous)
        {
            bool workDone = false;

            if (this.isScheduling || this.suspendCount != 0)
            {   //you can not start while you are scheduling.
                return false;
            }

            lock (this.syncRoot)
            {
                this.isScheduling = true;
                try
                {
                    if (this.workingTasks == null)
                        this.workingTasks = new List<ISchedulableAsyncTask>();

                    // Synchronous runs are honoured only with a limit of 1; with a limit of 3,
                    // true becomes false and every task starts asynchronously.
                    synchronous &= (this.maxParallelTaskCount == 1);
                    //start as many works as possible
                    while (this.workingTaskCount < this.maxParallelTaskCount)
                    {
                        ISchedulableAsyncTask task = null;
                        if (this.taskQueue != null && this.taskQueue.Count > 0)
                        {
                            task = this.taskQueue.Dequeue();
                        }
                        else
                        {
                            break;
                        }
                        if (task != null && !task.IsCancelled)
                        {                            
                            // Listed and counted before StartByScheduler so that a completion
                            // reported during that call finds an entry to remove and a count to
                            // decrement; cancelled tasks never reach here.
                            this.workingTasks.Add(task);
                            int result = Interlocked.Increment(ref this.workingTaskCount);
                            if (task.StartByScheduler(this, synchronous))
                            {   //started successfuly
                                if (synchronous)
                                {   //this is the only synchronous work; it has already left the
                                    //working list through OnTaskCompleted
                                    workDone = true;
                                }
                            } 
                        }
                    }
                }
                finally
                {
                    this.isScheduling = false;
                }
            }
            return workDone;

        }

        /// <summary>
        /// Frees the slot under the lock, then calls StartSchedule outside it to start the next
        /// waiting task; inside a running StartSchedule loop the nested call returns and that loop
        /// keeps filling slots.
        /// </summary>
        void IAsyncTaskScheduler.OnTaskCompleted(ISchedulableAsyncTask task)
        {
            lock (this.syncRoot)
            {
                if (this.workingTasks != null)
                {
                    bool removed = this.workingTasks.Remove(task);
                }
                int result = Interlocked.Decrement(ref this.workingTaskCount);
            }
            bool b = StartSchedule(false);
        }

        /// <summary>
        /// Accepts 1 to 99. With limit 2, two working and three waiting, setting 4 lets
        /// StartSchedule start two more; lowering it starts nothing and stops no running task.
        /// </summary>
        public int MaxParallelTaskCount
        {
            get { return this.maxParallelTaskCount; }
            set
            {
                if (value <= 0 || value >= 100)
                {
                    throw new ArgumentOutOfRangeException("MaxParallelTaskCount");
                }
                if (value != this.maxParallelTaskCount)
                {
                    int result = Interlocked.Exchange(ref this.maxParallelTaskCount, value);
                    bool b = StartSchedule(false);
                }
            }
        }
        #endregion

        public int WorkingTaskCount
        {
            get
            {
                return this.workingTaskCount;
            }
        }
    }
}
