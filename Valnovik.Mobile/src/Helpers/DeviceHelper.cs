/*
 * Queues an action on the main thread after a delay and returns at once, with no way to cancel it.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Valnovik.Mobile.Helpers
{
	public static class DeviceHelper
	{
		public static void BeginInvokeOnMainThreadDelayed(Action action, int delayInMilliseconds)
		{
			Task.Run(async () =>
			{
				await Task.Delay(delayInMilliseconds);
				Device.BeginInvokeOnMainThread(action);
			});
		}
	}
}
