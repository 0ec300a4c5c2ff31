using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    public class LauncherTests
    {
        [Theory]
        [InlineData("AMD64", "DPInst64.exe")]
        [InlineData("x86", "DPInst32.exe")]
        public void StartsTheInstallerForTheArchitecture(string architecture, string installer)
        {
            var stubs = Path.Combine(User.Root(), "stubs") + "/";
            var start = new ProcessStartInfo("mono", Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Action.exe") + " " + stubs)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            start.EnvironmentVariables["PROCESSOR_ARCHITECTURE"] = architecture;
            using (var launcher = Process.Start(start))
            {
                Assert.StartsWith(installer + " ran from ", launcher.StandardOutput.ReadToEnd());
            }
        }
    }
}
