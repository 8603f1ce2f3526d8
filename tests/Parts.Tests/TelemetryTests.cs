/*
 * Runs Telemetry against a temporary registry key and a private log folder, and counts the files
 * written there to see what was sent. Each submitted event or error shows up as one file. The
 * IsEnabled value is read again at each Submit, so turning it off, deleting it or turning it back
 * on takes effect without another Start.
 */
using System;
using System.IO;
using System.Linq;
using AppTelemetry;
using Microsoft.Win32;
using Xunit;

namespace Parts.Tests
{
    public class TelemetryTests
    {
        [Fact]
        public void SendsEventsAndErrorsOnlyWhileTheRegistrySettingIsOn()
        {
            // A fresh folder for each run, given through APPCENTER_LOG_FOLDER before Start, so the
            // counts never include files from earlier runs.
            var logs = Path.Combine(Path.GetTempPath(), "telemetry-logs-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("APPCENTER_LOG_FOLDER", logs);
            // A unique key under HKEY_CURRENT_USER, which the finally block removes.
            var keyName = @"Software\Parts.Tests\" + Guid.NewGuid().ToString("N");
            var key = Registry.CurrentUser.CreateSubKey(keyName);
            try
            {
                key.SetValue("IsEnabled", 1, RegistryValueKind.DWord);
                Telemetry.Start("app-secret", key);

                // The integer property 2 is expected in the log as a string value.
                Telemetry.Event("WizardOpened").SetProperty("Page", "ChooseAction").SetProperty("Count", 2).Submit();
                Telemetry.Error(new InvalidOperationException("flow broke")).Property("Step", "Progress").Submit();

                var sent = Directory.GetFiles(logs).Select(File.ReadAllText).ToList();
                Assert.Equal(2, sent.Count);
                Assert.Contains(sent, log => log.Contains("\"type\":\"event\"") && log.Contains("\"name\":\"WizardOpened\"") &&
                                             log.Contains("\"Page\":\"ChooseAction\"") && log.Contains("\"Count\":\"2\""));
                Assert.Contains(sent, log => log.Contains("\"type\":\"handledError\"") && log.Contains("flow broke") &&
                                             log.Contains("\"Step\":\"Progress\""));

                // A DWord of 0 and a missing value both stop events and errors, so the file count
                // stays at two.
                key.SetValue("IsEnabled", 0, RegistryValueKind.DWord);
                Telemetry.Event("Ignored").Submit();
                Telemetry.Error(new Exception("ignored")).Submit();
                key.DeleteValue("IsEnabled");
                Telemetry.Event("Ignored").Submit();
                Assert.Equal(2, Directory.GetFiles(logs).Length);

                // Setting the value back to 1 sends again, making a third file, without a new
                // Start.
                key.SetValue("IsEnabled", 1, RegistryValueKind.DWord);
                Telemetry.Event("Reenabled").Submit();
                Assert.Equal(3, Directory.GetFiles(logs).Length);
            }
            finally
            {
                key.Dispose();
                Registry.CurrentUser.DeleteSubKeyTree(keyName);
            }
        }
    }
}
