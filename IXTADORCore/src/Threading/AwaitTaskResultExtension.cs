/*
 * Blocking waits on a Task<TResult> that return its result and rethrow the task's own exception
 * rather than the AggregateException raised by Wait. Each overload waits first and then reads
 * Result, which is already available once the wait has completed. The timed overloads throw
 * TimeoutException when the wait runs out.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ValbeLia.IxtadorCore.Threading
{
	//---------------------------------------------------------------------------
	public static class AwaitTaskResultExtension
	{
		//---------------------------------------------------------------------------
		public static TResult AwaitResult<TResult>(this Task<TResult> task)
		{
			try
			{
				task.Wait();
				// Result is read only after Wait, so a failed task has already thrown its
				// aggregate before this line.
				return task.Result;
			}
			catch (AggregateException ae)
			{
				throw UnwrapException(ae);
			}
		}

		//---------------------------------------------------------------------------
		public static TResult AwaitResult<TResult>(this Task<TResult> task, CancellationToken cancellationToken)
		{
			try
			{
				// If the token is cancelled, Wait throws OperationCanceledException, which is not
				// caught here and skips reading Result.
				task.Wait(cancellationToken);
				return task.Result;
			}
			catch (AggregateException ae)
			{
				throw UnwrapException(ae);
			}
		}

		//---------------------------------------------------------------------------
		public static TResult AwaitResult<TResult>(this Task<TResult> task, TimeSpan timeout)
		{
			try
			{
				if (!task.Wait(timeout))
				{
					// Thrown before Result is read, because reading Result would block again until
					// the task finished.
					throw new TimeoutException();
				}
				return task.Result;
			}
			catch (AggregateException ae)
			{
				throw UnwrapException(ae);
			}
		}

		//---------------------------------------------------------------------------
		public static TResult AwaitResult<TResult>(this Task<TResult> task, Int32 millisecondsTimeout)
		{
			try
			{
				if (!task.Wait(millisecondsTimeout))
				{
					throw new TimeoutException();
				}
				return task.Result;
			}
			catch (AggregateException ae)
			{
				throw UnwrapException(ae);
			}
		}

		//---------------------------------------------------------------------------
		public static TResult AwaitResult<TResult>(this Task<TResult> task, Int32 millisecondsTimeout, CancellationToken cancellationToken)
		{
			try
			{
				if (!task.Wait(millisecondsTimeout, cancellationToken))
				{
					throw new TimeoutException();
				}
				return task.Result;
			}
			catch (AggregateException ae)
			{
				throw UnwrapException(ae);
			}
		}

		//---------------------------------------------------------------------------
		private static Exception UnwrapException(AggregateException ae)
		{
			// With one inner exception, that exception is thrown directly; with several, the whole
			// AggregateException is rethrown.
			if (ae.InnerExceptions.Count > 1)
			{
				throw ae;
			}

			throw ae.InnerExceptions.First();
		}
	}
}
