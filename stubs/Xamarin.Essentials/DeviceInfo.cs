// Stand-in for Xamarin.Essentials DeviceInfo and DeviceDisplay (not usable here): only the members RENBEMEX calls.
// The stand-in device plays an Android phone with a 1080-pixel-wide display at density 2.625 (420 dpi).
using System;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        /// <summary>
        /// This machine's name.
        /// </summary>
        public static string Name => Environment.MachineName;

        /// <summary>
        /// This machine's operating system version, e.g. "6.8.0".
        /// </summary>
        public static string VersionString => Environment.OSVersion.Version.ToString();

        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string _name;

        private DevicePlatform(string name)
        {
            _name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);

        public bool Equals(DevicePlatform other) => string.Equals(_name, other._name, StringComparison.Ordinal);

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => _name == null ? 0 : _name.GetHashCode(StringComparison.Ordinal);

        public override string ToString() => _name ?? string.Empty;
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(1080, 2.625);
    }

    public readonly struct DisplayInfo
    {
        internal DisplayInfo(double width, double density)
        {
            Width = width;
            Density = density;
        }

        /// <summary>
        /// Width in physical pixels.
        /// </summary>
        public double Width { get; }

        /// <summary>
        /// Physical pixels per device-independent unit.
        /// </summary>
        public double Density { get; }
    }
}
