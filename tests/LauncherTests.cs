/*
 * Runs Action.exe under mono with the stubs folder as its argument and a chosen processor
 * architecture in its environment, and checks which installer name starts its output.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    public class LauncherTests
    {
        [Theory]
        [InlineData("AMD64", null, "DPInst64.exe")]
        [InlineData("x86", null, "DPInst32.exe")]
        [InlineData("x86", "AMD64", "DPInst64.exe")] // a 32-bit process on 64-bit Windows
        public void StartsTheInstallerForTheArchitecture(string architecture, string machine, string installer)
        {
            var stubs = Path.Combine(User.Root(), "stubs") + "/";
            var start = new ProcessStartInfo("mono", Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Action.exe") + " " + stubs)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            start.EnvironmentVariables["PROCESSOR_ARCHITECTURE"] = architecture;
            // PROCESSOR_ARCHITEW6432 is set only for the 32-bit process on 64-bit Windows, where
            // the 64-bit installer is still expected.
            if (machine != null) { start.EnvironmentVariables["PROCESSOR_ARCHITEW6432"] = machine; }
            using (var launcher = Process.Start(start))
            {
                // ReadToEnd returns only once the launcher closes its output.
                Assert.StartsWith(installer + " ran from ", launcher.StandardOutput.ReadToEnd());
            }
        }
    }
}
