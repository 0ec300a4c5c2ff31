/*
 * Plays the updater's user through User against serial ports that socat links to a program: a
 * Python script acting as a KIM unit, cat, which echoes back every byte written, or sleep, which
 * never answers, and then checks the message boxes Form1 shows.
 */
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using JallaLio;
using Xunit;

namespace Tests
{
    public class KimTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FlashingAKimUnitEndsInProgrammingSuccesfull(bool readOnly)
        {
            // 60 bytes: three packets, the last one short; A4 and 1B go out escaped.
            var firmware = Enumerable.Range(0, 60).Select(i => (byte)(0x1B + i * 0x89)).ToArray();
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), readOnly ? "read-only" : "firmware")).FullName;
            var file = Path.Combine(folder, "unit.fwp");
            var image = Path.Combine(Path.GetTempPath(), "unit.image");
            File.WriteAllBytes(file, firmware);
            // Deleting the image first keeps a file left by an earlier run from passing the final
            // check.
            File.Delete(image);
            // Firmware on read-only media: the tests run as root, who may write to a read-only file.
            if (readOnly) { Process.Start("mount", "--bind -o ro " + folder + " " + folder).WaitForExit(); }
            // The finally unmounts the bind mount even when an assertion fails, so the folder is
            // writable again for the next case.
            try
            {
                using (new Port("python3 " + Path.Combine(User.Root(), "stubs", "kimunit.py") + " " + image))
                {
                    var user = User.Run(file, Port.Name, "button1", "button2");
                    Assert.Equal(new[] { "Programming: Programming succesfull" }, user.Boxes);
                }
            }
            finally { if (readOnly) { Process.Start("umount", folder).WaitForExit(); } }
            // Only the first 60 bytes of the image are compared, so the saved image may be longer
            // than the firmware.
            Assert.Equal(firmware, File.ReadAllBytes(image).Take(firmware.Length));
        }

        [Fact]
        public void AnAckFrameSumsToZero()
        {
            using (new Port("cat"))
            using (var port = new SerialPort(Port.Name) { ReadTimeout = 5000 })
            using (var updater = new Form1())
            {
                port.Open();
                typeof(Form1).GetMethod("KIMsendack", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(updater, new object[] { port });
                var ack = new byte[7];
                // Read may return fewer bytes than asked, so the loop adds up partial reads until
                // all seven are in; a missing byte ends in a TimeoutException after five seconds
                // instead of a hang.
                for (var read = 0; read < 7; read += port.Read(ack, read, 7 - read)) { }
                Assert.Equal(0, ack.Sum(b => b) & 0xFF);
            }
        }

        [Fact]
        public void NoPortChosen()
        {
            // With a null port nothing is selected in FormSceltaPorta, and the box Form1 then
            // shows has an empty caption.
            var user = User.Run(User.Write("nowhere.fwp", "firmware"), null, "button1", "button2");
            Assert.Equal(new[] { ": Invalid port name" }, user.Boxes);
        }

        [Fact]
        public void NoUnitAnsweringOnThePort()
        {
            // sleep holds the port open but never writes back.
            using (new Port("sleep 600"))
            {
                var user = User.Run(User.Write("silent.fwp", "firmware"), Port.Name, "button1", "button2");
                Assert.Equal(new[] { "Error: Impossible to communicate with KIM unit" }, user.Boxes);
            }
        }
    }
}
