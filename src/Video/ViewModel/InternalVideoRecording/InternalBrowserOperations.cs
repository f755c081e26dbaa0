/*
 * Makes sure the capture browser matches the site hint's launch arguments and injected script,
 * then opens the requested URL in it.
 */
using Capture;
using ManagedInterfaces;

namespace ZenroRa.Video.ViewModel.InternalVideoRecording
{
    public static class InternalBrowserOperations
    {
        public static void CreateCaptureBrowser(SiteHintBrowser siteHintBrowser, ICaptureBrowser captureBrowser, string url = null)
        {
            string commandLine = siteHintBrowser.LaunchParams != null ? siteHintBrowser.GetCommandLineArguments(siteHintBrowser.LaunchParams) : string.Empty;
            string javaScriptCode = siteHintBrowser.GetJavascriptCodeToInject();
            bool anyBrowserCreated = captureBrowser.AnyBrowsersCreated();
            bool isCaptureBrowserCreated = captureBrowser.IsCaptureBrowserCreated();
            // Only a non-empty command line that differs from the running browser's arguments
            // forces a restart.
            bool isCommandLineValid = !string.IsNullOrEmpty(commandLine) && !captureBrowser.AreCommandLineArgumentsEquals(commandLine);
            // Example: the capture browser exists but its arguments differ, so it is closed and
            // recreated; or no capture browser exists but another browser does, so that one is
            // closed before the new one is created.
            if (isCaptureBrowserCreated && isCommandLineValid || !isCaptureBrowserCreated && anyBrowserCreated)
            {
                captureBrowser.CloseCaptureBrowser(false, false);
                isCaptureBrowserCreated = false;            
            }

            if (!isCaptureBrowserCreated)
            {
                siteHintBrowser.PreLaunch(siteHintBrowser.LaunchParams);
                captureBrowser.CreateCaptureBrowser(commandLine, javaScriptCode, url);
            }
            else
            {
                // An existing matching browser is reused and only navigates when a URL was given.
                if (!string.IsNullOrEmpty(url))
                {
                    captureBrowser.NavigateToUrl(url);
                }
            }

            // The script is set on both paths, so a reused browser also gets the current site
            // hint's code.
            captureBrowser.SetJSCode(javaScriptCode);
        }
    }
}
