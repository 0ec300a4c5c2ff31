/*
 * Plays Form1's user through User: loads .can or .fwp files written to the temp folder, then
 * starts programming against canprogrammer.py, which socat links to the port. The script's
 * arguments set what the board reports, and the file's PCBCODE and BOMCODE trailer sets what the
 * file claims.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class UpdaterTests
    {
        /// <summary>
        /// {0} takes the PCB code and {1} the BOM code, each as the last value of its line.
        /// </summary>
        const string Trailer = "PCBCODE FF, 01, 00, 00, 00, {0}\nBOMCODE 00, 00, 00, 00, 00, {1}\n";
        static readonly string Programmer = "python3 " + Path.Combine(User.Root(), "stubs", "canprogrammer.py");

        /// <summary>Count data lines from address 0x800 on, each with the board's reply.</summary>
        static string Frames(int count)
        {
            return string.Concat(Enumerable.Range(0, count).Select(i =>
            {
                // After FF80- come eight hex bytes; for i = 1 they are 08 08 00 A4 1B 08 FF 01.
                var frame = string.Format("FF80-{0:X2}0800A41B{0:X2}FF{1:X2}", i * 8, i);
                // The sum reads the eight byte pairs after the five-character prefix; for i = 1 it
                // is 471, whose low byte 0xD7 gives the reply FFE0-D7.
                var sum = Enumerable.Range(0, 8).Sum(b => System.Convert.ToInt32(frame.Substring(5 + 2 * b, 2), 16));
                return string.Format("{0} FFE0-{1:X2}\n", frame, sum & 0xFF);
            }));
        }

        [Fact]
        public void StartOpensTheWindowReadyToLoad()
        {
            var user = User.Run(null, null);
            Assert.Equal("Fennotro CAN Updater v 3.2.1", user.Form.Text);
            Assert.True(user.Get<Button>("button1").Enabled);
            Assert.False(user.Get<Button>("button2").Enabled);
        }

        [Fact]
        public void LoadingACanFileShowsTheModelAndEnablesStart()
        {
            var user = User.Run(User.Write("load.can", Frames(2) + string.Format(Trailer, "0C", "01")), null, "button1");
            Assert.Empty(user.Boxes);
            Assert.EndsWith("load.can", user.Get<Label>("label2").Text);
            // The model label follows from PCB code 0C and BOM code 01 in the trailer.
            Assert.Equal("CF0060UNTPxx", user.Get<ToolStripStatusLabel>("toolStripStatusLabel4").Text);
            Assert.True(user.Get<Button>("button2").Enabled);
        }

        [Fact]
        public void LoadingAFwpFileShowsKim()
        {
            // The content is not CAN text, yet the .fwp file still loads as KIM firmware.
            var user = User.Run(User.Write("unit.fwp", "firmware"), null, "button1");
            Assert.Equal("KIM", user.Get<ToolStripStatusLabel>("toolStripStatusLabel4").Text);
            Assert.True(user.Get<Button>("button2").Enabled);
        }

        /// <summary>
        /// The three files are malformed in different ways: a PCBCODE followed by a data line and
        /// no BOMCODE, a four-value PCBCODE with no data lines, and a bare FF80 line.
        /// </summary>
        [Theory]
        [InlineData("PCBCODE FF, 01, 00, 00, 00, 0C\nFF80-0008001122334455 FFE0-07\n")]
        [InlineData("PCBCODE 00, 00, 00, 0C\nBOMCODE 00, 00, 00, 00, 00, 01\n")]
        [InlineData("FF80\n")]
        public void LoadingAMalformedCanFileEndsInAnErrorBox(string text)
        {
            var user = User.Run(User.Write("bad.can", text), null, "button1");
            Assert.Single(user.Boxes);
            Assert.StartsWith("Error: ", user.Boxes[0]);
            Assert.False(user.Get<Button>("button2").Enabled);
        }

        /// <summary>
        /// Each board string goes to canprogrammer.py as its arguments, and its first two values
        /// equal the pcb and bom written to the trailer.
        /// </summary>
        [Theory]
        [InlineData("03 01 0", "03", "01")]
        [InlineData("06 0B 1", "06", "0B")]
        public void ProgrammingACanBoardEndsInProgrammingComplete(string board, string pcb, string bom)
        {
            // For the TXP board, a pair below address 2048 with a reply no board gives: TXP skips it.
            var low = pcb == "06" ? "FF80-0007001122334455 FFE0-00\nFF80-0007001122334455 FFE0-00\n" : "";
            var file = User.Write("board.can", low + Frames(12) + string.Format(Trailer, pcb, bom));
            using (new Port(Programmer + " " + board))
            {
                var user = User.Run(file, null, "button1", "button2");
                // Only the last box is checked, since the LED question and other boxes come before
                // it.
                Assert.Equal("Programming: Programming complete", user.Boxes.Last());
            }
        }

        [Fact]
        public void ProgrammingA0CBoardFallsBackToBrp60AndChecksTheChecksum()
        {
            // These data lines carry no FFE0 reply, unlike the Frames lines, and the assertion
            // allows no box but the final one.
            var file = User.Write("0c.can", "FF80-0008001122334455\nFF80-080800A41B000102\n" + string.Format(Trailer, "0C", "01"));
            using (new Port(Programmer + " 0C 01 0"))
            {
                var user = User.Run(file, null, "button1", "button2");
                Assert.Equal(new[] { "Programming: Programming complete" }, user.Boxes);
            }
        }

        [Theory]
        [InlineData("03", "Communication error: Device don't reply to programming request\nPlease verify CAN bus connections and device jumper setting if required")]
        [InlineData("0C", "Communication error: No reply from device")]
        public void ABoardOnAnotherBitTimingGivesNoReply(string pcb, string box)
        {
            // Only the extra arguments 30 5 5 differ from a passing board, and the expected box
            // depends on the PCB code.
            using (new Port(Programmer + " " + pcb + " 01 0 30 5 5"))
            {
                var user = User.Run(User.Write("deaf.can", Frames(2) + string.Format(Trailer, pcb, "01")), null, "button1", "button2");
                Assert.Equal(box, user.Boxes.Last());
            }
        }

        [Fact]
        public void AFileForAnotherBoardIsIncompatible()
        {
            // The script reports BOM 02 while the trailer says 01.
            using (new Port(Programmer + " 03 02 0"))
            {
                var user = User.Run(User.Write("other.can", Frames(2) + string.Format(Trailer, "03", "01")), null, "button1", "button2");
                Assert.Equal("Communication error: Data file incompatible with device connected", user.Boxes.Last());
            }
        }

        [Fact]
        public void UnpluggingTheProgrammerEndsInAnErrorBox()
        {
            // The port is disposed by hand, not by using, so Seeing can unplug it at the first box
            // while the updater still holds its open port.
            var port = new Port(Programmer + " 03 01 0");
            User.Seeing = port.Dispose; // at the LED question
            // The finally clears the static Seeing so later tests are not unplugged, and disposing
            // twice works because Dispose kills socat only while it runs.
            try
            {
                var user = User.Run(User.Write("unplug.can", Frames(2) + string.Format(Trailer, "03", "01")), null, "button1", "button2");
                Assert.Equal("Communication error: Non ho ottenuto OK durante la trasmissione", user.Boxes.Last());
            }
            finally { User.Seeing = null; port.Dispose(); }
        }

        [Fact]
        public void NoProgrammerOnAnyPort()
        {
            // No Port is created here, so no device exists on any port.
            var user = User.Run(User.Write("alone.can", Frames(2) + string.Format(Trailer, "03", "01")), null, "button1", "button2");
            Assert.Equal(new[] { "Communication error: Impossible to find programmer\nPlease verify USB programmer connection" }, user.Boxes);
        }
    }
}
