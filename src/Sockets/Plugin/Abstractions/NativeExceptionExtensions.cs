/*
 * Provides extension methods that re-fault a task so that a System.Net.Sockets.SocketException
 * surfaces as the unqualified SocketException type wrapping the original. Successful or cancelled
 * tasks pass through unchanged via Unwrap.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Sockets.Plugin.Abstractions
{
	public static class NativeExceptionExtensions
	{
		internal static readonly HashSet<Type> NativeSocketExceptions = new HashSet<Type>
		{
			typeof(System.Net.Sockets.SocketException),
		};

		public static Task WrapNativeSocketExceptions(this Task task)
		{
			return task.ContinueWith((t) =>
			{
				if (t.IsFaulted == false)
					return t;

				// Only the first inner exception of the AggregateException is examined, and the
				// match is on the exact type, so subclasses are not wrapped.
				Exception exception = (t.Exception?.InnerException ?? t.Exception);

				if (NativeSocketExceptions.Contains(exception.GetType()))
					throw new SocketException(exception);
				else
					throw exception;
			}).Unwrap();
		}

		public static Task<T> WrapNativeSocketExceptions<T>(this Task<T> task)
		{
			return task.ContinueWith((t) =>
			{
				if (t.IsFaulted == false)
					return t;

				Exception exception = (t.Exception?.InnerException ?? t.Exception);

				if (NativeSocketExceptions.Contains(exception.GetType()))
					throw new SocketException(exception);
				else
					throw exception;
			}).Unwrap();
		}
	}
}
