/*
 * Event data that carries one exception, fixed at construction and exposed read-only.
 */
using System;

namespace BrataVia.Library
{
	public class FlowExceptionEventArgs : EventArgs
	{
		public FlowExceptionEventArgs(Exception exception)
		{
			Exception = exception;
		}
		
		public Exception Exception { get; }
	}
}
