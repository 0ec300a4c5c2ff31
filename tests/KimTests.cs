using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class KimTests
    {
        [Fact]
        public void FlashingAKimUnitEndsInProgrammingSuccesfull()
        {
            // 60 bytes: three packets, the last one short; A4 and 1B go out escaped.
            var firmware = Enumerable.Range(0, 60).Select(i => (byte)(0x1B + i * 0x89)).ToArray();
            var file = Path.Combine(Path.GetTempPath(), "unit.fwp");
            var image = Path.Combine(Path.GetTempPath(), "unit.image");
            File.WriteAllBytes(file, firmware);
            File.Delete(image);
            using (new Port("python3 " + Path.Combine(User.Root(), "stubs", "kimunit.py") + " " + image))
            {
                var user = User.Run(file, Port.Name, "button1", "button2");
                Assert.Equal(new[] { "Programming: Programming succesfull" }, user.Boxes);
            }
            Assert.Equal(firmware, File.ReadAllBytes(image).Take(firmware.Length));
        }

        [Fact]
        public void NoPortChosen()
        {
            var user = User.Run(User.Write("nowhere.fwp", "firmware"), null, "button1", "button2");
            Assert.Equal(new[] { ": Invalid port name" }, user.Boxes);
        }

        [Fact]
        public void NoUnitAnsweringOnThePort()
        {
            using (new Port("sleep 600"))
            {
                var user = User.Run(User.Write("silent.fwp", "firmware"), Port.Name, "button1", "button2");
                Assert.Equal(new[] { "Error: Impossible to communicate with KIM unit" }, user.Boxes);
            }
        }
    }
}
