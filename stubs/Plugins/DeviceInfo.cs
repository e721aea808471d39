// Stand-in for Xam.Plugin.DeviceInfo (not served by any registry here): the OS version of the
// device, here the version of the machine's OS.
using System;

namespace Plugin.DeviceInfo
{
	public interface IDeviceInfo
	{
		Version VersionNumber { get; }
	}

	public static class CrossDeviceInfo
	{
		public static IDeviceInfo Current { get; } = new DeviceInfoImplementation();

		class DeviceInfoImplementation : IDeviceInfo
		{
			public Version VersionNumber => Environment.OSVersion.Version;
		}
	}
}
