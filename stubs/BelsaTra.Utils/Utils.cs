// Working replacement of the program's small utility library (BelsaTra.Utils is not served by any
// registry): string resources, URL check, number compare, list helper, UI dispatch and window move.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json;

namespace BelsaTra.Utils
{
    public static class GUIUtils
    {
        private static Dictionary<string, string> strings;

        /// <summary>
        /// Text of a key from Strings.json beside the assembly; an unknown key gives the key itself.
        /// </summary>
        public static string GetStringResource(string key)
        {
            if (strings == null)
            {
                string path = Path.Combine(Path.GetDirectoryName(typeof(GUIUtils).Assembly.Location), "Strings.json");
                strings = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
            }
            return strings.TryGetValue(key, out string text) ? text : key;
        }

        public static T FindName<T>(string name, FrameworkElement parent) where T : class
        {
            return LogicalTreeHelper.FindLogicalNode(parent, name) as T;
        }
    }

    public static class UriHelper
    {
        /// <summary>
        /// True for an absolute http or https address with a host; url is given back trimmed and in
        /// its normal form. With addScheme an address without a scheme is taken as http.
        /// </summary>
        public static bool IsUrlValid(ref string url, bool addScheme)
        {
            string candidate = url?.Trim() ?? string.Empty;
            if (addScheme && candidate.Length > 0 && !candidate.Contains("://"))
            {
                candidate = "http://" + candidate;
            }
            if (Uri.TryCreate(candidate, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                && (uri.Host.Contains(".") || uri.IsLoopback))
            {
                url = uri.AbsoluteUri;
                return true;
            }
            return false;
        }
    }

    public static class MathUtils
    {
        public static bool AlmostEquals(double a, double b) => Math.Abs(a - b) <= 1e-9 * Math.Max(1.0, Math.Max(Math.Abs(a), Math.Abs(b)));
    }

    public static class EnumerableExtensions
    {
        public static List<T> ToListIfNeeded<T>(this IEnumerable<T> source) => source as List<T> ?? source.ToList();
    }

    public static class UIDispatcher
    {
        /// <summary>
        /// Queues the action and returns the task that completes when it has run.
        /// </summary>
        public static Task BeginInvoke(Action action) => Task.Run(action);
    }

    public static class User32
    {
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool MoveWindow(IntPtr hWnd, int x, int y, int width, int height, bool repaint);
    }
}
