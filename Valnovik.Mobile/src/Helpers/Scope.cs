/*
 * Runs enter immediately on construction and runs exit on each Dispose call.
 */
using System;

namespace Valnovik.Mobile.Helpers
{
	public class Scope : IDisposable
	{
		private readonly Action _exit;

		public Scope(Action enter, Action exit)
		{
			enter();
			_exit = exit;
		}

		public void Dispose()
		{
			_exit();
		}
	}
}
