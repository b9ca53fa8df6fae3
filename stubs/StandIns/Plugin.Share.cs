// Stand-in for Plugin.Share: the phone stand-in has no browser, so the address it would open is written
// to the console.
namespace Plugin.Share.Abstractions
{
    public class BrowserOptions
    {
        public bool UseSafariWebViewController { get; set; }
    }
}

namespace Plugin.Share
{
    public static class CrossShare
    {
        public static Share Current { get; } = new();
    }

    public class Share
    {
        public Task<bool> OpenBrowser(string url, Abstractions.BrowserOptions options = null)
        {
            Console.WriteLine($"(browser opens {url})");
            return Task.FromResult(true);
        }
    }
}
