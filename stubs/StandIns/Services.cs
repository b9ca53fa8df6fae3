// Stand-ins for the analytics and crash reporting services (Microsoft.Azure.Mobile.Analytics and
// Mindscape.Raygun4Net): they write what they would send to the debug output.
using System.Diagnostics;

namespace Microsoft.Azure.Mobile.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) =>
            Debug.WriteLine($"Analytics: {name} {string.Join(", ", properties ?? new Dictionary<string, string>())}");
    }
}

namespace Mindscape.Raygun4Net
{
    public class RaygunClient
    {
        public static RaygunClient Current { get; } = new();
        public void SendInBackground(Exception exception) => Debug.WriteLine($"Raygun: {exception}");
    }
}
