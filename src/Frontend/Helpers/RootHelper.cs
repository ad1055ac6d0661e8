using System.IO;
using System.Linq;

namespace Frontend.Helpers
{
    /// <summary>
    /// Tells whether the device is rooted, by the su binaries and the superuser app that rooting
    /// leaves in the usual places.
    /// </summary>
    public static class RootHelper
    {
        private static readonly string[] _suPaths =
        {
            "/system/app/Superuser.apk", "/sbin/su", "/system/bin/su", "/system/xbin/su", "/data/local/xbin/su",
            "/data/local/bin/su", "/system/sd/xbin/su", "/system/bin/failsafe/su", "/data/local/su", "/su/bin/su"
        };

        public static bool IsDeviceRooted()
        {
            return _suPaths.Any(File.Exists);
        }
    }
}
