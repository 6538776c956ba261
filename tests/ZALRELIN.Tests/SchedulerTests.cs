/*
 * Checks the two AsyncTask schedulers: a single scheduler that runs queued tasks one after
 * another, and a parallel scheduler that caps how many run at once. Recording builds tasks that
 * log their start and end to a shared list under a lock. When given an event, a task polls it
 * every 20 ms while watching for cancellation, so a test can keep it running until the event is
 * set or the task is cancelled. The tests sync with worker threads by busy-waiting on the log or
 * by calling WaitDone with a 10 second bound.
 */
using System.Collections.Generic;
using System.Threading;
using Xunit;
using ZALRELIN.Device;

namespace ZALRELIN.Tests
{
    public class SchedulerTests
    {
        /// <summary>
        /// A task of the library's own class that records when it runs and can be held open.
        /// </summary>
        private static AsyncTask Recording(List<string> log, string name, ManualResetEvent hold = null)
        {
            // Returning false on cancellation skips the end entry, so the log shows which tasks
            // were cut short; the 20 ms wait keeps a held task checking IsCancelled.
            return new AsyncTask((task, state) =>
            {
                lock (log) log.Add("start " + name);
                while (hold != null && !hold.WaitOne(20))
                {
                    if (task.IsCancelled)
                        return false;
                }
                lock (log) log.Add("end " + name);
                return true;
            }, null, null, name);
        }

        /// <summary>
        /// A task of another type, for finds by type.
        /// </summary>
        private sealed class OtherTask : AsyncTask
        {
            /// <summary>
            /// The tests never queue this type, so a find by this type must return null even when
            /// the predicate would match.
            /// </summary>
            public OtherTask() : base((task, state) => true, null, null, "other") { }
        }

        [Fact]
        public void SingleSchedulerRunsOneAtATime()
        {
            var log = new List<string>();
            var scheduler = new SingleAsyncTaskScheduler();
            var hold = new ManualResetEvent(false);
            AsyncTask first = Recording(log, "1", hold);
            AsyncTask second = Recording(log, "2");
            AsyncTask removed = Recording(log, "x");
            Assert.True(scheduler.Add(first));
            Assert.True(scheduler.Add(second));
            Assert.True(scheduler.Add(removed));
            // Removal works only while the task is queued, so the second call finds nothing and
            // returns false.
            Assert.True(scheduler.Remove(removed));
            Assert.False(scheduler.Remove(removed));
            Assert.Same(second, scheduler.Find<AsyncTask>(t => t != null && (string)t.AsyncState == "2"));
            Assert.Null(scheduler.Find<OtherTask>(t => (string)t.AsyncState == "other"));
            Assert.True(scheduler.StartSchedule(false));
            // Waits for the worker to pick up the first task; after that, Find is expected to
            // report the running task as well.
            while (log.Count == 0)
                Thread.Sleep(10);
            Assert.Same(first, scheduler.Find<AsyncTask>(t => t == first));
            hold.Set();
            Assert.True(second.WaitDone(10000));
            // The second task starts only after the first ends, and the removed task never runs.
            Assert.Equal(new[] { "start 1", "end 1", "start 2", "end 2" }, log);
            Assert.False(removed.IsCompleted);
            // A task that has already run cannot be added again, even to a new scheduler.
            Assert.False(new SingleAsyncTaskScheduler().Add(first));
        }

        [Fact]
        public void SingleSchedulerCancelsTheRunningTask()
        {
            var log = new List<string>();
            var scheduler = new SingleAsyncTaskScheduler();
            AsyncTask running = Recording(log, "1", new ManualResetEvent(false));
            AsyncTask queued = Recording(log, "2");
            scheduler.Add(running);
            scheduler.Add(queued);
            scheduler.StartSchedule(false);
            while (scheduler.Find<AsyncTask>(t => t == running) == null || log.Count == 0)
                Thread.Sleep(10);
            // Clear cancels the running task. The held task sees IsCancelled on its next poll and
            // returns false, which becomes its Result, and the queued task never starts.
            scheduler.Clear();
            Assert.True(running.WaitDone(10000));
            Assert.True(running.IsCancelled);
            Assert.Equal(false, running.Result);
            Assert.Equal(new[] { "start 1" }, log);

            AsyncTask another = Recording(log, "3", new ManualResetEvent(false));
            // Start adds and schedules in one call, and the scheduler is still usable after Clear.
            scheduler.Start(another);
            while (log.Count < 2)
                Thread.Sleep(10);
            // CancelWorking runs on another thread under a time limit, so a call that blocks
            // forever fails the test instead of hanging it.
            Assert.True(System.Threading.Tasks.Task.Run(() => scheduler.CancelWorking()).Wait(10000));
            Assert.True(another.WaitDone(10000));
        }

        [Fact]
        public void SuspendedSchedulersWaitForResume()
        {
            var log = new List<string>();
            var single = new SingleAsyncTaskScheduler();
            // A suspended scheduler accepts tasks but holds them until Resume; the sleep below
            // gives a worker time to start one if suspension were not honoured.
            single.Suspend();
            AsyncTask task = Recording(log, "1");
            single.Start(task);
            Thread.Sleep(100);
            Assert.Empty(log);
            Assert.True(single.Resume());
            Assert.True(task.WaitDone(10000));

            var parallel = new AsyncTaskParallelScheduler(2);
            parallel.Suspend();
            AsyncTask other = Recording(log, "2");
            // On the parallel scheduler, Start returns false while it is suspended, yet the task
            // stays queued and runs after Resume.
            Assert.False(parallel.Start(other));
            Assert.False(other.IsCompleted);
            parallel.Resume();
            Assert.True(other.WaitDone(10000));
        }

        [Fact]
        public void ParallelSchedulerBoundsWorkingTasks()
        {
            var log = new List<string>();
            var scheduler = new AsyncTaskParallelScheduler(2);
            // Cancelling with nothing running is expected to be harmless.
            scheduler.CancelWorking();
            var hold = new ManualResetEvent(false);
            var tasks = new List<AsyncTask>();
            for (int i = 0; i < 4; i++)
            {
                tasks.Add(Recording(log, i.ToString(), hold));
                scheduler.Start(tasks[i]);
            }
            while (log.Count < 2)
                Thread.Sleep(10);
            // The extra sleep means a third task, if the cap allowed one, would have logged its
            // start before the counts are checked.
            Thread.Sleep(100);
            Assert.Equal(2, scheduler.WorkingTaskCount);
            Assert.Equal(2, log.Count);
            Assert.NotNull(scheduler.Find<AsyncTask>(t => t == tasks[3]));
            Assert.Null(scheduler.Find<OtherTask>(t => (string)t.AsyncState == "other"));
            // Raising the cap while tasks wait lets a queued task start without another Start
            // call.
            scheduler.MaxParallelTaskCount = 3;
            while (log.Count < 3)
                Thread.Sleep(10);
            hold.Set();
            foreach (AsyncTask task in tasks)
                Assert.True(task.WaitDone(10000));
            while (scheduler.WorkingTaskCount != 0)
                Thread.Sleep(10);
            // Once every task has finished, neither the queue nor the working set holds any task.
            Assert.Null(scheduler.Find<AsyncTask>(t => t != null));
            Assert.Throws<System.ArgumentOutOfRangeException>(() => scheduler.MaxParallelTaskCount = 100);
        }

        [Fact]
        public void ParallelSchedulerRunsSynchronouslyWithOneSlot()
        {
            var log = new List<string>();
            var scheduler = new AsyncTaskParallelScheduler(1);
            AsyncTask task = Recording(log, "1");
            Assert.True(scheduler.Add(task));
            // With one slot and true, StartSchedule runs the queue on the calling thread, so the
            // task is done and removed by the time it returns.
            Assert.True(scheduler.StartSchedule(true));
            Assert.True(task.IsCompleted);
            Assert.Equal(0, scheduler.WorkingTaskCount);
            Assert.Null(scheduler.Find<AsyncTask>(t => t == task));

            AsyncTask hung = Recording(log, "2", new ManualResetEvent(false));
            AsyncTask dropped = Recording(log, "3");
            scheduler.Start(hung);
            scheduler.Add(dropped);
            // The three entries are both entries of task 1 and the start of the held task 2, so
            // the dropped task is still queued.
            while (log.Count < 3)
                Thread.Sleep(10);
            // Clear cancels the held task and discards the queued one, which never runs.
            scheduler.Clear();
            Assert.True(hung.WaitDone(10000));
            Assert.False(dropped.IsCompleted);
        }
    }
}
