/*
 * Runs an external program with no window and both output streams redirected, gathers the text
 * into one result, and reports the end through a handler and the base task's completion path.
 * Start either runs OnExecute on the caller's thread (synchronous) or queues it to the thread
 * pool. In asynchronous mode OnExecute takes lines as the process events deliver them, polls for
 * the exit and then completes the task itself. In synchronous mode it only starts reading both
 * pipes to their end, and the caller must call WaitDone to collect the text and complete. Cancel
 * and Dispose kill a process that has not been seen to exit.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.ComponentModel;
using ZALRELIN.Device;
using System.Threading;
using System.IO;

namespace ZALRELIN.Common
{
    /// <summary>
    /// The same signature serves the completion callback and the per-line callback.
    /// </summary>
    public delegate void AsyncExecuteCompletedEventHandler(object sender, AsyncExecuteCompletedEventArgs e);

    public class AsyncExecuteProcessTask : BaseAsyncTask
    {
        /// <summary>
        /// Combined text of standard output and standard error, read by ResultStr and Result.
        /// WaitResult polls its length to see whether anything has arrived, and the line handlers
        /// also use it as their lock object.
        /// </summary>
        StringBuilder outputResult;
        /// <summary>
        /// Error text alone, copied to ErrorText at completion when it is not empty; in
        /// asynchronous mode lines are joined here without separators.
        /// </summary>
        StringBuilder errorOutput;
        Process process;
        /// <summary>
        /// File name part of the started program, used only in the trace written when Kill fails.
        /// </summary>
        string processName;
        /// <summary>
        /// Set by the Exited event or by any WaitForExit poll; once it is true, KillProcess no
        /// longer calls Kill.
        /// </summary>
        bool isExited;
        // Set once the process has started, so WaitResult never waits on a process that is not
        // there yet.
        volatile bool isStarted;
        bool completedOnProcessExited;
        // In synchronous mode both pipes are read from the start, so a program that writes more
        // than a pipe holds can still exit.
        System.Threading.Tasks.Task<string> outputRead;
        System.Threading.Tasks.Task<string> errorRead;

        /// <summary>
        /// Receives the error, the cancel flag and the full text when the task completes.
        /// </summary>
        AsyncExecuteCompletedEventHandler execCompleted;
        /// <summary>
        /// Backing delegate for NewOutputLine. Lines are raised only in asynchronous mode, because
        /// only that mode starts line reading.
        /// </summary>
        AsyncExecuteCompletedEventHandler newOutputLine;

        /// <summary>
        /// Passes null as the base completion handler, so at the end only the execute handler is
        /// called from this class.
        /// </summary>
        public AsyncExecuteProcessTask(AsyncExecuteCompletedEventHandler completed, object userState)
            : this(completed, null, userState)
        {

        }

        public AsyncExecuteProcessTask(AsyncExecuteCompletedEventHandler execCompleted, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.execCompleted = execCompleted;
            outputResult = new StringBuilder();
            errorOutput = new StringBuilder();
        }

        /// <summary>
        /// Kills a process that has not exited and releases its handle before the base cleanup
        /// runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            CloseProcess(true);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Does nothing before OnExecute has created the process; with kill true it first ends a
        /// process not yet seen to exit.
        /// </summary>
        protected void CloseProcess(bool kill)
        {
            Process p = this.process;
            if (null != p)
            {
                if (kill)
                {
                    KillProcess();
                }

                p.Close();
            }
        }

        /// <summary>
        /// Calls Kill only while isExited is false. The InvalidOperationException that Kill throws
        /// for a process that has already ended is ignored, and other errors are only traced.
        /// </summary>
        private void KillProcess()
        {
            Process p = this.process;
            if (null != p)
            {
                if (!isExited)
                {
                    try
                    {
                        p.Kill();
                    }
                    catch (InvalidOperationException) { }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(string.Format("Kill Process {0} Error:", processName) + ex.Message);
                    }
                }
            }
        }
        /// <summary>
        /// Cancels through the base first, then kills the process, so a polling loop in OnExecute
        /// or WaitDone stops at its next check.
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();
            KillProcess();
        }
        /// <summary>
        /// 启动进程
        /// </summary>
        /// <param name="cmd"></param>
        public void Start(bool synchronous, String cmd)
        {
            // The whole command string becomes the program file name, with no arguments.
            Start(synchronous, new ProcessStartInfo(cmd));
        }

        public void Start(bool synchronous, ProcessStartInfo startInfo)
        {
            // Stored before running, because OnExecute, WaitDone and WaitResult all branch on
            // Synchronous.
            this.synchronous = synchronous;
            if (synchronous)
            {
                Execute(startInfo);
            }
            else
            {
                // Start returns at once; the caller learns of the end through the completion
                // handler or by waiting.
                ThreadPool.QueueUserWorkItem(new WaitCallback(Execute), startInfo);
            }
        }

        private void Execute(object workUserState)
        {
            OnExecute((ProcessStartInfo)workUserState);
        }

        /// <summary>
        /// Any exception from setup or start is traced and then passed to completion as the task's
        /// error.
        /// </summary>
        protected virtual void OnExecute(ProcessStartInfo startInfo)
        {
            OnProgress(0);
            Exception exception = null;
            try
            {
                // These four settings are needed to capture output and overwrite whatever the
                // caller set in startInfo.
                startInfo.CreateNoWindow = true;
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardOutput = true;
                startInfo.RedirectStandardError = true;

                process = new Process();
                process.StartInfo = startInfo;
                // Must be set before Start, or the Exited event is not raised.
                process.EnableRaisingEvents = true;

                process.Exited += new EventHandler(OnProcessExited);

                process.OutputDataReceived += new DataReceivedEventHandler(process_OutputDataReceived);
                process.ErrorDataReceived += new DataReceivedEventHandler(process_ErrorDataReceived);
                // Start returns false when no new process was started. Nothing is read then, and
                // in asynchronous mode the task completes at once without an error.
                if (process.Start())
                {
                    processName = Path.GetFileName(startInfo.FileName);
                    isStarted = true;
                    if (!Synchronous)
                    {
                        // Async reading by lines is only started in asynchronous mode; the
                        // synchronous path reads both pipes with ReadToEndAsync, and mixing the two
                        // modes on one stream throws.
                        process.BeginOutputReadLine();
                        process.BeginErrorReadLine();
                        // Hook for subclasses, called after line reading has begun and before the
                        // wait for the exit.
                        OnExecuted();
                        // Polls in 100 ms steps, so a cancel or a completion from elsewhere is
                        // noticed within about that time.
                        while (!IsCompleted && !IsCancelled && !isExited)
                        {
                            // WaitForExit(int) may return before the asynchronous readers have
                            // drained the pipes; the WaitForExit() below waits for them.
                            isExited = process.WaitForExit(100);
                        }
                        if (isExited && !IsCancelled)
                        {
                            // Without a timeout WaitForExit also waits for the asynchronous
                            // readers to reach the end of both pipes.
                            process.WaitForExit();
                        }
                    }
                    else
                    {
                        outputRead = process.StandardOutput.ReadToEndAsync();
                        errorRead = process.StandardError.ReadToEndAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                exception = ex;
                Trace.WriteLine(ex);
            }
            // In synchronous mode only a failed start completes here; otherwise the caller must
            // call WaitDone, which collects the redirected output and completes the task.
            if (!Synchronous || exception != null)
            {
                try
                {
                    OnProgress(100);
                    // Success is passed as "no exception was caught".
                    OnCompleted(exception);
                }
                catch (Exception ex)
                {
                    // Exceptions from completion handlers are traced, so they do not escape onto
                    // the worker thread.
                    Trace.WriteLine(ex.Message);
                }
            }
        }

        protected virtual void OnExecuted()
        { }

        /// <summary>
        /// Waits once with the given timeout and keeps a true result, so later calls return at
        /// once. Before the process exists it returns false without waiting.
        /// </summary>
        public bool WaitProcessExit(int millisecondsTimeout)
        {
            if (!isExited && null != process)
            {
                isExited = process.WaitForExit(millisecondsTimeout);
            }

            return isExited;
        }

        /// <summary>
        /// In synchronous mode the task completes here. The loop polls in 100 ms steps until the
        /// exit, a cancel, a completion or the timeout, and a negative timeout waits without limit.
        /// </summary>
        public override bool WaitDone(int millisecondsTimeout)
        {
            if (Synchronous && !IsCompleted)
            {
                // Elapsed time is the int difference of two tick counts, which stays correct
                // across the counter's wrap because the subtraction is unchecked.
                int now = Environment.TickCount;

                do
                {
                    isExited = process.WaitForExit(100);
                    if (IsCompleted || isExited || IsCancelled)
                    {
                        break;
                    }
                } while (millisecondsTimeout < 0 || Environment.TickCount - now < millisecondsTimeout);

                // On a timeout nothing is collected and false is returned, so WaitDone can be
                // called again.
                if (isExited)
                {
                    // Result blocks until that pipe has been read to its end.
                    outputResult.Append(outputRead.Result);

                    string ret = errorRead.Result;
                    errorOutput.Append(ret);

                    // Error text goes after all of the standard output, so in this mode the two
                    // are not interleaved by time. For example, output "a\n" and error "b" give
                    // ResultStr "a\nb".
                    outputResult.Append(ret);
                    OnProgress(100);
                    // The cast picks the private Exception overload; a bare null would match both
                    // OnCompleted overloads and fail to compile.
                    OnCompleted((Exception)null);
                }

                return isExited;
            }

            return base.WaitDone(millisecondsTimeout);
        }

        /// <summary>
        /// 在进程输出结果。
        /// </summary>
        /// <param name="millisecondsTimeout"></param>
        /// <returns>false==超时 true==输出结果成功</returns>
        public bool WaitResult(int millisecondsTimeout)
        {
            // Returns at once when some text is already there. Otherwise it waits until the first
            // text arrives, the task ends or the timeout passes, and a negative timeout means no
            // limit.
            if (outputResult.Length == 0)
            {
                int now = Environment.TickCount;

                do
                {
                    // In asynchronous mode the process is made and started on a pool thread.
                    if (isStarted)
                        isExited = process.WaitForExit(100);
                    else
                        Thread.Sleep(10);
                    // A program that ends without output ends the wait: in asynchronous mode the
                    // task completes once its output is read, in synchronous mode at the exit.
                    if (IsCancelled || IsCompleted || (Synchronous && isExited))
                    {
                        break;
                    }

                    // With a timeout of 500 the loop ends at the first check made at least 500 ms
                    // after entry, so the real wait can run about 100 ms longer.
                    if (millisecondsTimeout >= 0)
                    {
                        if (Environment.TickCount - now >= millisecondsTimeout)
                        {
                            break;
                        }
                    }
                } while (outputResult.Length == 0);
            }

            // True means some text has arrived, not that the program has finished writing.
            return outputResult.Length > 0;
        }

        /// <summary>
        /// Runs on a thread-pool thread. It only records the exit: the task completes once the
        /// output is read, in OnExecute or WaitDone.
        /// </summary>
        private void OnProcessExited(object sender, EventArgs e)
        {
            isExited = true;
        }

        /// <summary>
        /// Each error line goes into the combined text with a line break and into errorOutput
        /// without one. Empty lines and the null that marks the end of the stream are skipped.
        /// </summary>
        void process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Data))
            {
                // Output and error lines arrive on two reader threads; both write outputResult.
                lock (outputResult)
                    outputResult.AppendLine(e.Data);
                errorOutput.Append(e.Data);
                OnNewOutputLine(e.Data);
            }
        }

        void process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Data))
            {
                lock (outputResult)
                    outputResult.AppendLine(e.Data);
                OnNewOutputLine(e.Data);
            }
        }

        /// <summary>
        /// Runs on that stream's reader thread, so the next line of the same stream is not
        /// delivered until the handler returns. The args carry the line as Result, with no error
        /// and no cancel.
        /// </summary>
        private void OnNewOutputLine(String line)
        {
            // The delegate is copied first, so an unsubscribe on another thread cannot leave null
            // between the check and the call.
            AsyncExecuteCompletedEventHandler handler = newOutputLine;
            var ev = new AsyncExecuteCompletedEventArgs(null, false, AsyncState, line);

            if (null != handler)
            {
                handler(this, ev);
            }
        }
        private void OnCompleted(Exception ex)
        {
            DoComplete(null == ex, ex);
        }

        /// <summary>
        /// Runs when the base completes the task. It fills ErrorText from the collected error text,
        /// passes the full text to the execute handler, then lets the base finish.
        /// </summary>
        protected override void OnCompleted(SyncCompletedEventArgs e)
        {
            if (errorOutput.Length > 0)
            {
                ErrorText = errorOutput.ToString();
            }

            AsyncExecuteCompletedEventArgs result = new AsyncExecuteCompletedEventArgs(Error, IsCancelled, AsyncState, ResultStr);

            AsyncExecuteCompletedEventHandler handler = execCompleted;
            if (null != handler)
            {
                handler(this, result);
            }

            base.OnCompleted(e);
        }

        /// <summary>
        /// The same combined text as ResultStr.
        /// </summary>
        public override object Result
        {
            get { return ResultStr; }
        }

        public bool CompletedOnProcessExited
        {
            get { return completedOnProcessExited; }
            protected set { completedOnProcessExited = value; }
        }

        public string ResultStr
        {
            // Built anew from the buffer on each read, without the lock that the line handlers
            // take.
            get { return outputResult.ToString(); }
        }

        public event AsyncExecuteCompletedEventHandler NewOutputLine
        {
            add { newOutputLine += value; }
            remove { newOutputLine -= value; }
        }
    }


    /// <summary>
    /// Reading Result throws when the args carry an error or a cancel, as AsyncCompletedEventArgs
    /// does, instead of returning the text.
    /// </summary>
    public class AsyncExecuteCompletedEventArgs : AsyncCompletedEventArgs
    {
        private string result;

        public AsyncExecuteCompletedEventArgs(Exception error, bool cancelled, object userState, string result)
            : base(error, cancelled, userState)
        {
            this.result = result;
        }

        public string Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return result;
            }
        }
    }
}
