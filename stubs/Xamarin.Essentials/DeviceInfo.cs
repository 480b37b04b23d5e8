// Stand-in for Xamarin.Essentials DeviceInfo: an Android phone whose model and OS version come from
// DeviceState.
using System;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static string Model => DeviceState.Model;
        public static string Name => DeviceState.Name;
        public static string Manufacturer => DeviceState.Manufacturer;
        /// <summary>
        /// This stub always reports Android and, below, a phone, whatever machine runs it; the real
        /// DeviceInfo reports the platform and form of the device the app actually runs on.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
        public static Version Version => DeviceState.OsVersion;
        public static string VersionString => DeviceState.OsVersion.ToString();
    }

    public readonly struct DevicePlatform
    {
        readonly string name;

        DevicePlatform(string name) => this.name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public static DevicePlatform macOS { get; } = new DevicePlatform("macOS");
        public static DevicePlatform Tizen { get; } = new DevicePlatform("Tizen");
        public static DevicePlatform UWP { get; } = new DevicePlatform("UWP");

        public override string ToString() => name;
    }

    public readonly struct DeviceIdiom
    {
        readonly string name;

        DeviceIdiom(string name) => this.name = name;

        public static DeviceIdiom Desktop { get; } = new DeviceIdiom("Desktop");
        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");
        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");
        public static DeviceIdiom TV { get; } = new DeviceIdiom("TV");
        public static DeviceIdiom Watch { get; } = new DeviceIdiom("Watch");

        public override string ToString() => name;
    }
}
