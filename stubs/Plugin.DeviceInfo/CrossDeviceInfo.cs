// Stand-in for Xam.Plugin.DeviceInfo (not served here): this phone's platform and model (DEVICE_MODEL).
using System;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform { Android }

    public interface IDeviceInfo
    {
        Platform Platform { get; }
        string Model { get; }
    }
}

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new DeviceInfoImplementation();
    }

    class DeviceInfoImplementation : IDeviceInfo
    {
        public Platform Platform => Platform.Android;
        /// <summary>
        /// The model comes from DEVICE_MODEL, else Pixel 7, not from the device's build.
        /// </summary>
        public string Model => Environment.GetEnvironmentVariable("DEVICE_MODEL") ?? "Pixel 7";
    }
}
