// Stand-in for Xam.Plugin.Connectivity (Plugin.Connectivity): the device is online unless the
// environment says DEVICE_OFFLINE=1, read at each call.
using System;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new DeviceConnectivity();

        class DeviceConnectivity : IConnectivity
        {
            public bool IsConnected => Environment.GetEnvironmentVariable("DEVICE_OFFLINE") != "1";
        }
    }
}
