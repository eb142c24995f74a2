/*
 * Blocking waits on a Task that rethrow the task's own exception instead of the AggregateException
 * that Task.Wait wraps it in. Each overload calls the matching Wait overload and passes any
 * aggregate to UnwrapException, which always throws. The timed overloads turn a false return from
 * Wait into a TimeoutException.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ValbeLia.IxtadorCore.Threading
{
	//---------------------------------------------------------------------------
	public static class AwaitTaskExtension
	{
		//---------------------------------------------------------------------------
		public static void Await(this Task task)
		{
			try
			{
				task.Wait();
			}
			catch (AggregateException ae)
			{
				throw UnwrapException(ae);
			}
		}

		//---------------------------------------------------------------------------
		public static void Await(this Task task, CancellationToken cancellationToken)
		{
			try
			{
				// A cancelled token makes Wait throw OperationCanceledException, which is not
				// caught here and reaches the caller unchanged.
				task.Wait(cancellationToken);
			}
			catch (AggregateException ae)
			{
				throw UnwrapException(ae);
			}
		}

		//---------------------------------------------------------------------------
		public static void Await(this Task task, TimeSpan timeout)
		{
			try
			{
				// The TimeoutException is thrown inside the try block, but it is not an
				// AggregateException, so it passes straight out; the task itself keeps running.
				if (!task.Wait(timeout)) throw new TimeoutException();
			}
			catch (AggregateException ae)
			{
				throw UnwrapException(ae);
			}
		}

		//---------------------------------------------------------------------------
		public static void Await(this Task task, Int32 millisecondsTimeout)
		{
			try
			{
				if (!task.Wait(millisecondsTimeout)) throw new TimeoutException();
			}
			catch (AggregateException ae)
			{
				throw UnwrapException(ae);
			}
		}

		//---------------------------------------------------------------------------
		public static void Await(this Task task, Int32 millisecondsTimeout, CancellationToken cancellationToken)
		{
			try
			{
				if (!task.Wait(millisecondsTimeout, cancellationToken)) throw new TimeoutException();
			}
			catch (AggregateException ae)
			{
				throw UnwrapException(ae);
			}
		}

		//---------------------------------------------------------------------------
		private static Exception UnwrapException(AggregateException ae)
		{
			// A single inner exception is thrown on its own; two or more keep the
			// AggregateException so that none is lost. The method never returns, so the caller's
			// throw is never reached.
			if (ae.InnerExceptions.Count > 1)
			{
				throw ae;
			}

			throw ae.InnerExceptions.First();
		}
	}
}
