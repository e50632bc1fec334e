/*
 * Decides from a device model code whether the screen has a notch.
 */
namespace Evvoto.Mobile.Core
{
    public static class DeviceExtensions
    {
        public static bool HasDeviceNotch(this string deviceCode)
        {
            // Matching is exact and case-sensitive. Only the listed codes return false; every
            // other string, null included, falls to default and returns true.
            switch (deviceCode)
            {
                case "iPhone1,1": // iPhone
                case "iPhone1,2": // iPhone 3G
                case "iPhone2,1": // iPhone 3GS
                case "iPhone3,1": // iPhone 4 GSM 
                case "iPhone3,2": // iPhone 4 GSM rev. A
                case "iPhone3,3": // iPhone 4 CDMA 
                case "iPhone4,1": // iPhone 4S
                case "iPhone5,1": // iPhone 5 (GSM)
                case "iPhone5,2": // iPhone 5 (GSM+CDMA)
                case "iPhone5,3": // iPhone 5C (GSM)
                case "iPhone5,4": // iPhone 5C (Global)
                case "iPhone6,1": // iPhone 5S (GSM)
                case "iPhone6,2": // iPhone 5S (Global)
                case "iPhone7,1": // iPhone 6 Plus
                case "iPhone7,2": // iPhone 6	
                case "iPhone8,1": // iPhone 6s
                case "iPhone8,2": // iPhone 6s Plus
                case "iPhone8,4": // iPhone SE
                case "iPhone9,1": // iPhone 7
                case "iPhone9,2": // iPhone 7 Plus
                case "iPhone9,3": // iPhone 7
                case "iPhone9,4": // iPhone 7 Plus
                case "iPhone10,1": // iPhone 8
                case "iPhone10,2": // iPhone 8 Plus
                case "iPhone10,4": // iPhone 8
                case "iPhone10,5": // iPhone 8 Plus
                    // For example, iPhone10,4 is listed and gives false, while iPhone10,3 is not
                    // listed and gives true.
                    return false;
                default:
                    return true;
            }
        }
    }
}
