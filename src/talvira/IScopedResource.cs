/*
 * Adds an IsDisposed flag to IDisposable, so instances also work in using statements.
 */
using System;

namespace talvira
{
	internal interface IScopedResource : System.IDisposable
	{
		bool IsDisposed { get; }
	}
}
