/*
 * Runs an external program with the given arguments and blocks the caller until a result is set.
 * Start runs StartInternal on a long-running task, then waits on a TaskCompletionSource. That
 * source is completed by the Exited handler, by a start failure or by Stop. The Try methods make
 * the first completion win and ignore later ones. While the process runs, StartInternal polls the
 * parent token and this object's own token, and either cancellation leads to Stop.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder
{
	public sealed class PackProcess
	{
		#region private fileds

		private readonly string _processName;
		private readonly string _args;

		private Process _exeProcess;

		private readonly TaskCompletionSource<bool> _taskCompletionSource;
		private readonly Task<bool> _task;

		private readonly CancellationTokenSource _parentCancellationTokenSource;
		/// <summary>
		/// Private to this object and cancelled only by Stop.
		/// </summary>
		private readonly CancellationTokenSource _cancellationTokenSource;
		private bool _isStop;
		private readonly bool _isNeedExports;

		#endregion

		public PackProcess(string processName, string args
			, CancellationTokenSource parentCancellationTokenSource
			, bool isNeedExports = false)
		{
			_processName = processName;
			_args = args;
			_parentCancellationTokenSource = parentCancellationTokenSource;
			_isNeedExports = isNeedExports;

			_cancellationTokenSource = new CancellationTokenSource();
			_taskCompletionSource = new TaskCompletionSource<bool>();
			_task = _taskCompletionSource.Task;

			_isStop = false;
		}

		public bool Start()
		{
			Task.Factory.StartNew(StartInternal, _cancellationTokenSource.Token, TaskCreationOptions.LongRunning,
				TaskScheduler.Default);
			// Result blocks the calling thread. A start failure set as an exception comes back
			// wrapped in an AggregateException.
			return _task.Result;
		}

		private void StartInternal()
		{
			_exeProcess = new Process
			{
				StartInfo = CreateProcessInfo(_processName, _args),
				EnableRaisingEvents = true
			};

			_exeProcess.Exited += exeProcess_Exited;
			try
			{
				_exeProcess.Start();
			}
			catch (Exception ex)
			{
				// A process that cannot start never exits, so Start is released here.
				_taskCompletionSource.TrySetException(ex);
				return;
			}

			while (!_exeProcess.HasExited)
			{
				try
				{
					// Export processes ignore the parent's cancellation and run to their end. Only
					// this object's own token can still stop them.
					if (!_isNeedExports && _parentCancellationTokenSource != null)
					{
						_parentCancellationTokenSource.Token.ThrowIfCancellationRequested();
					}
					
					if (_cancellationTokenSource != null)
					{
						_cancellationTokenSource.Token.ThrowIfCancellationRequested();
					}
				}
				catch (OperationCanceledException)
				{
					// Stop waits for the exit, so HasExited is true afterwards and the polling
					// loop ends.
					Stop();
				}
			}
		}

		public void Stop()
		{
			// This flag is set before Kill so the Exited handler, which may run first, reports
			// false for a killed process.
			_isStop = true;
			_exeProcess.Kill();

			_exeProcess.WaitForExit();

			if (_cancellationTokenSource != null)
			{
				_cancellationTokenSource.Cancel();
			}

			if (_taskCompletionSource != null)
			{
				// If Exited already set the result, this call has no effect. Either way the result
				// is false once the process was stopped.
				_taskCompletionSource.TrySetResult(false);
			}
		}

		private ProcessStartInfo CreateProcessInfo(string pathToProcess, string processArguments)
		{
			return new ProcessStartInfo
			{
				CreateNoWindow = true,
				UseShellExecute = false,
				FileName = pathToProcess,
				WindowStyle = ProcessWindowStyle.Hidden,
				Arguments = processArguments
			};
		}

		#region eventhandlers

		private void exeProcess_Exited(object sender, EventArgs e)
		{
			// Success only for a zero exit code of a process that was not stopped.
			_taskCompletionSource.TrySetResult(!_isStop && _exeProcess.ExitCode == 0);
		}
		#endregion
	}
}
