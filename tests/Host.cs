using System;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Threading;
using torneTec.ControlDesk.Devices.LIN;
using torneTec.PlatformObjects;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LINMonitoring.Tests
{
    /// <summary>Does the host's part: reads the device from the test data file and creates the platform on it.</summary>
    internal static class Host
    {
        private static string DataFile
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), "lin-device.txt"); }
        }

        public static LINMonitoringPlatform Create(out LinDevice device, Func<string, string> edit = null)
        {
            string path = DataFile;
            if (edit != null)
            {
                path = Path.GetTempFileName();
                File.WriteAllText(path, edit(File.ReadAllText(DataFile)));
            }
            device = LinDevice.Load(path);
            LINMonitoringPlatform platform = new LINMonitoringPlatform();
            Assert.True(platform.Create(null, device));
            return platform;
        }

        public static LINMonitoringPlatform Create(Func<string, string> edit = null)
        {
            LinDevice device;
            return Create(out device, edit);
        }

        /// <summary>Gives a device property (and its __ForConnect twin) another value in the data file's text.</summary>
        public static string Set(this string text, string name, string value)
        {
            return Regex.Replace(text, @"(?m)^property; " + name + @"(__ForConnect)?;.*$", "property; " + name + "$1; " + value);
        }

        /// <summary>Removes a device property from the data file's text.</summary>
        public static string Without(this string text, string name)
        {
            return Regex.Replace(text, @"(?m)^property; " + name + ";.*$", string.Empty);
        }

        public static object Property(this LinDevice device, string name)
        {
            object value;
            Assert.True(device.TryGetProperty(name, out value));
            return value;
        }

        /// <summary>Runs an action on a thread that is not STA, as automation clients call, and rethrows its failure.</summary>
        public static void OnAutomationThread(Action action)
        {
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                try { action(); }
                catch (Exception e) { failure = e; }
            });
            thread.SetApartmentState(ApartmentState.MTA);
            thread.Start();
            thread.Join();
            if (failure != null)
            {
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }

        /// <summary>Runs an action with the automation configuration lock set to [false, text].</summary>
        public static void WithConfigurationLocked(Action action)
        {
            AppDomain.CurrentDomain.SetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed", new object[] { false, "locked by test" });
            try
            {
                action();
            }
            finally
            {
                AppDomain.CurrentDomain.SetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed", null);
            }
        }
    }
}
