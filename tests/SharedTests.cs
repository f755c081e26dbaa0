/*
 * Checks LogHelper output through a log4net memory appender, and that the CaptureVideoSettings
 * singleton raises PropertyChanged only when a value really changes.
 */
using System.Collections.Generic;
using log4net;
using log4net.Appender;
using log4net.Config;
using Xunit;

namespace ZenroRa.Tests
{
    public class SharedTests
    {
        [Fact]
        public void LogLinesCarryComponentMethodAndMessageAtTheirLevel()
        {
            var repository = LogManager.GetRepository(typeof(LogHelper).Assembly);
            var appender = new MemoryAppender();
            // The repository of LogHelper's assembly is configured with the memory appender;
            // ResetConfiguration in finally removes it again.
            BasicConfigurator.Configure(repository, appender);
            try
            {
                LogHelper.Info("InternalRecording", "StartPreview", "Preview mode was started");
                LogHelper.Error("Links", "Resolve", "failed");
                LogHelper.Warn("Links", "Resolve", "slow");
                LogHelper.Debug("Links", "Resolve", "done");

                var events = appender.GetEvents();
                // Lines come out as "| component | method | message" under the logger name
                // ZenroRa, and each helper logs at its matching level.
                Assert.Equal("| InternalRecording | StartPreview | Preview mode was started", events[0].RenderedMessage);
                Assert.Equal("ZenroRa", events[0].LoggerName);
                Assert.Equal(new[] { "INFO", "ERROR", "WARN", "DEBUG" }, System.Array.ConvertAll(events, e => e.Level.Name));
            }
            finally
            {
                repository.ResetConfiguration();
            }
        }

        [Fact]
        public void CaptureVideoSettingsNotifyOnlyRealChanges()
        {
            var settings = CaptureVideoSettings.Instance;
            var changed = new List<string>();
            settings.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // Toggle, assign the same value, toggle back: only the two toggles notify. The setting
            // ends at its starting value, so the shared singleton is left unchanged for other
            // tests.
            settings.ShowWebAddressForWebView2 = !settings.ShowWebAddressForWebView2;
            settings.ShowWebAddressForWebView2 = settings.ShowWebAddressForWebView2;
            settings.ShowWebAddressForWebView2 = !settings.ShowWebAddressForWebView2;

            Assert.Same(settings, CaptureVideoSettings.Instance);
            Assert.Equal(new[] { "ShowWebAddressForWebView2", "ShowWebAddressForWebView2" }, changed);
        }
    }
}
