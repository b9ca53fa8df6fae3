// Stand-in for Plugin.VersionTracking: the running app's version.
namespace Plugin.VersionTracking
{
    public static class CrossVersionTracking
    {
        public static VersionTracking Current { get; } = new();
    }

    public class VersionTracking
    {
        /// <summary>
        /// This gives the assembly version of the running Application subclass, where the real
        /// plugin reads the installed package's version string.
        /// </summary>
        public string CurrentVersion => Xamarin.Forms.Application.Current?.GetType().Assembly.GetName().Version?.ToString();
    }
}
