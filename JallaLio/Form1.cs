/*
 * Updates a device's firmware from a PC. The user picks a data file, and the start click then does
 * one of two things: it streams a binary .fwp image straight to a unit over a port the user
 * chooses, or it finds a USB serial programmer by an identity query and relays a text file's lines
 * to the target as CAN frames. button1_Click parses the file and stores pcbcode, bomcode and
 * numeroLinee in fields; the text of toolStripStatusLabel4 then decides which way button2_Click
 * goes. The text path waits for line replies through InviaComando and TrasmettiBrutalmente. The
 * binary path frames and byte-stuffs packets in KIM_trasmit and decodes replies in KIMparse, and
 * both share frmid_counter and last_frmid_rx for acknowledgements.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.IO.Ports;

namespace JallaLio
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// pcbcode and bomcode each hold two uppercase hex digits: the low byte of the six-pair sum
        /// taken from the PCBCODE or BOMCODE line. They are sent inside identity requests and
        /// compared with device replies.
        /// </summary>
        private string pcbcode;
        private string bomcode;
        /// <summary>
        /// Number of file lines counted by button1_Click; the text programming paths use it as the
        /// progress bar maximum.
        /// </summary>
        private int numeroLinee = 0;
        /// <summary>
        /// Set on each run from the programmer's answer to SUPTXP. True selects batched TXP
        /// sending; false selects the line-pair exchange where each line's echo is checked.
        /// </summary>
        private bool txpsupported = false;
        /// <summary>
        /// Frame id of outgoing binary packets, kept in 0..15 by IncrementaFrmid. KIM_trasmit
        /// writes it into byte 3, and KIMparse accepts an ack only when the ack's low nibble equals
        /// it.
        /// </summary>
        private int frmid_counter = 0;
        /// <summary>
        /// Low nibble of the type byte from the last data frame that passed its checksum in
        /// KIMparse; KIMsendack echoes it back.
        /// </summary>
        private int last_frmid_rx = 0;

        /// <summary>
        /// The .fwp branch of button2_Click shows this dialog and reads the chosen name from its
        /// comboBoxPorte.
        /// </summary>
        FormSceltaPorta fsp; //popolato in load form


        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sends a command ended by CR alone and accepts OK, (!)OK or RIT as the reply. It never
        /// returns false: after three unanswered attempts it throws. An I/O error uses up an attempt;
        /// argument errors retry without using one.
        /// </summary>
        private bool TrasmettiBrutalmente(string command)
        {
            int tentativi = 0;

            string risposta = "";


            // Null bytes in the input are dropped so they cannot end up inside the reply string
            // compared below.
            try { serialPort1.DiscardNull = true; } catch (NotImplementedException) { } // not in Mono


            while (tentativi != 3)
            {
                try
                {
                    // Old input is cleared before each write so that the ReadLine below sees only
                    // the reply to this command.
                    serialPort1.DiscardInBuffer();
                    serialPort1.ReadTimeout = 5000;
                    // Only a CR is appended, whereas InviaComando uses WriteLine, which adds the
                    // whole NewLine sequence.
                    serialPort1.Write(command + '\r');

                    try
                    {
                        // ReadLine waits up to 5 s for a line ended by NewLine. A timeout, or a
                        // port that is not open, falls through to the attempt counter, so three
                        // silent tries take about 15 s before the throw.
                        risposta = serialPort1.ReadLine();
                        if (risposta == "OK" || risposta== "(!)OK" || risposta=="RIT")
                        {
                            return true;
                        }


                    }
                    catch (InvalidOperationException)
                    {
                    }
                    catch (TimeoutException)
                    {
                    }



                }
                catch (IOException)
                {
                }
                catch (ArgumentException)
                {
                    continue;
                }

                tentativi = tentativi + 1;
            }
            try { serialPort1.DiscardNull = false; } catch (NotImplementedException) { } // not in Mono


            throw new ApplicationException("Non ho ottenuto OK durante la trasmissione");


        }


        /// <summary>
        /// Sends a CR LF terminated command and waits for an exact OK line. It never returns false;
        /// after three failed attempts it throws an ApplicationException with the default message.
        /// A non-OK reply or an I/O error uses up an attempt just as a timeout does.
        /// </summary>
        private bool InviaComando(string command)
        {
            int tentativi = 0;

            string risposta = "";

            while (tentativi != 3)
            {
                try
                {
                    // Drains repeatedly, pausing 100 ms each time, until no bytes remain. This
                    // keeps a late reply to an earlier command from being taken as this command's
                    // OK.
                    while (serialPort1.BytesToRead != 0)
                    {
                        serialPort1.DiscardInBuffer();
                        Thread.Sleep(100);
                    } 
                    serialPort1.ReadTimeout = 5000;
                    // WriteLine appends serialPort1.NewLine, which button2_Click sets to CR LF
                    // while it scans the ports.
                    serialPort1.WriteLine(command);
                    Thread.Sleep(15);
                    try
                    {
                        risposta = serialPort1.ReadLine();
                        // Any other line, such as a data line from the target, counts as a failed
                        // attempt and the command is sent again.
                        if (risposta == "OK")
                        {
                            return true;

                        }
                        else
                        {
                            tentativi = tentativi + 1;
                            continue;
                        }

                    }
                    catch (InvalidOperationException)
                    {
                    }
                    catch (TimeoutException)
                    {
                    }



                }
                catch (IOException)
                {
                }
                catch (ArgumentException)
                {
                    continue;
                }


                tentativi = tentativi + 1;
            }

            throw new ApplicationException();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Indexed by the value of pcbcode read as hex, so "06" selects entry 6. A value above
            // 12 throws IndexOutOfRangeException, which the catch below shows in an error box, and
            // the start button keeps its previous state.
            string[] codici = new string[13] {"zero",
                                                "RaceCAN",
                                                "RaceCAN",
                                                "CF0033UNEVxx/CF0033UN31xx",
                                                "CF0033UNEVxx/CF0033UN31xx",
                                                "RaceCAN",
                                                "UniCAN",
                                                "MultiCAN",
                                                "CF0009UNUNxx",
                                                "CF0006UNUNxx",
                                                "CF0008UNUNxx",
                                                 "CF036UNTAxx",
                                                 "CF0060UNTPxx"};


            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // An .fwp image is not parsed. Writing KIM into toolStripStatusLabel4 is what
                // sends button2_Click down the binary path, and pcbcode, bomcode and numeroLinee
                // keep the values from the last text file.
                if (openFileDialog1.FileName.EndsWith(".fwp") || openFileDialog1.FileName.EndsWith(".FWP"))
                {
                    toolStripStatusLabel4.Text = "KIM";
                    button2.Enabled = true;
                    progressBar1.Enabled = true;
                    progressBar1.Value = 0;
                    // Keeps only the text after the last backslash for display. A name without a
                    // backslash gives pos 0, so the whole name is shown.
                    int pos = openFileDialog1.FileName.LastIndexOf("\\") + 1;
                    label2.Text = openFileDialog1.FileName.Substring(pos, openFileDialog1.FileName.Length - pos);
                    return;
                }


                // Cleared so that a file lacking either code line fails the empty check after the
                // loop.
                pcbcode = "";
                bomcode = "";


                try
                {
                    uint valore;
                    //Get board type type from file choice
                    using (StreamReader sr = new StreamReader(openFileDialog1.FileName))
                    {
                        string linea;
                        numeroLinee = 0;

                        while ((linea = sr.ReadLine()) != null)
                        {
                            numeroLinee++;
                            // Every line needs at least 7 characters; a shorter one makes
                            // Substring throw, and the catch below shows that exception's message.
                            if (linea.Substring(0, 7) == "PCBCODE")
                            {
                                // The six hex pairs sit at offsets 8, 12, 16, 20, 24 and 28, so
                                // the line must be exactly 30 characters long.
                                if (linea.Length != 30)
                                { throw new ApplicationException("Bad data file format"); }

                                // The pairs are added and only the low byte is kept. For example,
                                // 10, 20, 30, 40, 50 and 60 sum to 0x150, which gives "50".
                                valore = uint.Parse(linea.Substring(8, 2), System.Globalization.NumberStyles.HexNumber);
                                valore = valore + uint.Parse(linea.Substring(12, 2), System.Globalization.NumberStyles.HexNumber);
                                valore = valore + uint.Parse(linea.Substring(16, 2), System.Globalization.NumberStyles.HexNumber);
                                valore = valore + uint.Parse(linea.Substring(20, 2), System.Globalization.NumberStyles.HexNumber);
                                valore = valore + uint.Parse(linea.Substring(24, 2), System.Globalization.NumberStyles.HexNumber);
                                valore = valore + uint.Parse(linea.Substring(28, 2), System.Globalization.NumberStyles.HexNumber);
                                pcbcode = (valore & 0xFF).ToString("X2");
                                // BOMCODE must be the very next line. If the file ends here, linea
                                // is null and the Substring call throws, which the catch below
                                // reports.
                                linea = sr.ReadLine();
                                if (linea.Substring(0, 7) == "BOMCODE")
                                {
                                    if (linea.Length != 30)
                                    { throw new ApplicationException("Bad data file format"); }
                                    valore = uint.Parse(linea.Substring(8, 2), System.Globalization.NumberStyles.HexNumber);
                                    valore = valore + uint.Parse(linea.Substring(12, 2), System.Globalization.NumberStyles.HexNumber);
                                    valore = valore + uint.Parse(linea.Substring(16, 2), System.Globalization.NumberStyles.HexNumber);
                                    valore = valore + uint.Parse(linea.Substring(20, 2), System.Globalization.NumberStyles.HexNumber);
                                    valore = valore + uint.Parse(linea.Substring(24, 2), System.Globalization.NumberStyles.HexNumber);
                                    valore = valore + uint.Parse(linea.Substring(28, 2), System.Globalization.NumberStyles.HexNumber);
                                    bomcode = (valore & 0xFF).ToString("X2");

                                }


                            }
                        }
                        if (pcbcode == "" || bomcode == "") { throw new ApplicationException("Bad data file format"); }

                    }

                    //Update form
                    int pos = openFileDialog1.FileName.LastIndexOf("\\") + 1;
                    label2.Text = openFileDialog1.FileName.Substring(pos, openFileDialog1.FileName.Length - pos);
                    // pcbcode is parsed back from hex to pick the model name shown in the status
                    // bar.
                    toolStripStatusLabel4.Text = codici[int.Parse(pcbcode, System.Globalization.NumberStyles.HexNumber)];

                    button2.Enabled = true;
                    progressBar1.Enabled = true;


                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                }
            }
        }

        /// <summary>
        /// Lists the ports, then takes one of three paths. A KIM marker streams the .fwp image to a
        /// port the user chooses. Otherwise the code scans for the programmer, asks whether it
        /// supports TXP, and programs over CAN. Here pcbcode "0C" selects the alternate bit timing
        /// and a stream verified by a checksum, and any other code selects the handshaken path.
        /// Every failure shows a message box and returns with the port closed.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            string[] porte;
            try
            {
                porte = SerialPort.GetPortNames();

            }
            catch (Win32Exception ex)
            {

                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // With no port list, the start button is disabled until another file is loaded.
                button2.Enabled = false;
                return;
            }

            //if KIM chiedo porta terminale
            if (toolStripStatusLabel4.Text == "KIM")
            {
                // fsp is created in Form1_Load. Any result other than OK returns without opening a
                // port.
                DialogResult result = fsp.ShowDialog(this);
                if (result == DialogResult.OK)
                {
                    string nomeporta = (string)fsp.comboBoxPorte.SelectedItem;

                    SerialPort pp = new SerialPort();

                    if (nomeporta == null){
                        MessageBox.Show("Invalid port name");
                        return;
                    }

                    if (nomeporta.Length == 0)
                    {
                        MessageBox.Show("Invalid port name");
                        return;
                    }

                    try
                    {

                        pp.PortName = nomeporta;
                        // Fixed line settings for the binary protocol. The 5 s ReadTimeout bounds
                        // each pp.Read below.
                        pp.BaudRate = 57600;
                        pp.DataBits = 8;
                        pp.Handshake = Handshake.None;
                        pp.ReadTimeout = 5000;
                        pp.Open();
                        int num_boot_tent = 0;


                        // Waits for the unit to announce itself with a bootme frame, acknowledging
                        // it and leaving the loop as soon as one is parsed.
                        do
                        {
                            // Stale bytes are cleared before the 3 s wait, so the read sees only
                            // what arrived during that wait.
                            if (pp.BytesToRead > 0) { pp.ReadExisting(); } // Mono: ReadExisting waits out ReadTimeout on empty input
                            Thread.Sleep(3000);
                            bool bootmeflag = false;
                            byte[] receivedata = new byte[32];
                            int received = 0;
                            try
                            {
                                // A single call returns up to 24 bytes of whatever has arrived. A
                                // timeout leaves received at 0, which KIMparse maps to KIM_NULL.
                                received = pp.Read(receivedata, 0, 24);
                            }
                            catch (TimeoutException)
                            {
                            }

                            if (KIMparse(receivedata, received) == KIM_ParseResult.KIM_BOOTME)
                            {
                                bootmeflag = true;
                                // The acknowledgement carries the frame id that KIMparse has just
                                // stored in last_frmid_rx.
                                KIMsendack(pp);
                            }
                            if (bootmeflag == true) { break; }


                            // The counter is raised before the test, so there are at most four
                            // reads and three prompting messages before giving up.
                            if (++num_boot_tent > 3) { throw new ApplicationException("Impossible to communicate with KIM unit"); }

                            byte[] cc = new byte[5] { 0x0F, 0x00, 0x00, 0x01, 0xBB };
                            // The result of SendKIM is not checked; the next pass reads again
                            // either way.
                            SendKIM(pp, cc);
                        } while (true);


                        byte[] mem_area_erase=new byte[8]{0x0F,0x02,0x00,0x04,0x43,0x41,0x4E,0x43};

                        // The reply is expected to be a data frame whose payload starts 0x0F 0x03,
                        // which KIMparse reports as KIM_CANC_REPLY.
                        SendKIM(pp, mem_area_erase);  //cancellazione boot

                        Thread.Sleep(3000);
                        int received1 = 0;
                        byte[] receivedata1 = new byte[32];
                        try
                        {
                            received1 = pp.Read(receivedata1, 0, 12);
                        }
                        catch (TimeoutException)
                        {
                        }



                        // Any other result, silence included, aborts the run. Bad stuffing in the
                        // reply makes KIMparse throw, and that exception reaches the same catch.
                        if (KIMparse(receivedata1, received1) != KIM_ParseResult.KIM_CANC_REPLY) { throw new ApplicationException("KIM erasing failed"); }

                        KIMsendack(pp);

                        pp.DiscardInBuffer();




                        Byte[] linecdata;

                        linecdata=File.ReadAllBytes(openFileDialog1.FileName);

                        progressBar1.Value = 0;
                        // One step per 26-byte chunk. A 100-byte file gives a maximum of 3 but
                        // sends four chunks (26, 26, 26 and 22 bytes), so the last step finds the
                        // bar already full.
                        progressBar1.Maximum = linecdata.Length / 26;
                        progressBar1.Step = 1;

                        // The first four bytes (0x0F, 0x04, 0x00, 26) are fixed. KIM_trasmit wraps
                        // the 30 bytes in a header, frame id, length and checksum.
                        byte[] msg = new byte[30];  // allocates 26+4
                        msg[0]=0x0F;
                        msg[1]=0x04;
                        msg[2]=0x00;
                        msg[3]=26;

                        using (var br = new BinaryReader(File.Open(openFileDialog1.FileName, FileMode.Open, FileAccess.Read)))
                        {
                            while (br.BaseStream.Position < br.BaseStream.Length)
                            {
                                Array.Clear(msg, 4, 26); // a short last chunk is padded with zeros
                                // br.Read copies up to 26 bytes from the current position, and
                                // that advance is what ends the while loop at end of file.
                                br.Read(msg, 4, 26);
                                // SendKIM transmits up to three times; a final false aborts the
                                // whole image through the catch below.
                                if (SendKIM(pp, msg) == false) { throw new ApplicationException("Problems during programming"); }
                                progressBar1.PerformStep();
                            }

                            byte[] quit_write = new byte[5]{0x0F,0x05,0x00,0x01,0xCC};
                            if (SendKIM(pp, quit_write) == false) { throw new ApplicationException("Problems during programming"); }
                        }

                        Thread.Sleep(3000);
                        received1 = 0;
                        try
                        {
                            received1 = pp.Read(receivedata1, 0, 24);
                        }
                        catch (TimeoutException)
                        {
                        }

                        // After the closing message the unit must not announce bootme again. An
                        // empty or unrecognised reply counts as success.
                        if (KIMparse(receivedata1, received1) == KIM_ParseResult.KIM_BOOTME)//attesa arrivo bootme
                        { throw new ApplicationException("KIM remained in boot mode"); }
                        
                        
                        MessageBox.Show(this, "Programming succesfull", "Programming");
                        pp.Close();

                    }
                    catch (Exception ex)
                    {
                        // Closes pp on every failure path, so the next attempt can open the same
                        // port again.
                        if (pp.IsOpen) { pp.Close(); }
                        MessageBox.Show(this, ex.Message,"Error",MessageBoxButtons.OK);
                        return;
                    }



                }
                else { return; }

                return;
            }

            // toolStripStatusLabel2 is hidden, but it holds the search state: the matched port
            // name, or none.
            toolStripStatusLabel2.Text = "searching...";

            foreach (string stringaporta in porte)
            {
                try
                {
                    // PortName keeps the last name tried. The loop breaks right after a match, so
                    // the later Open calls reuse the matched port.
                    serialPort1.PortName = stringaporta;
                    serialPort1.ReadTimeout = 400;
                    serialPort1.NewLine = "\r\n";
                    serialPort1.Open();

                    //svuoto buffer
                    serialPort1.DiscardInBuffer();

                    //identifico scheda
                    serialPort1.WriteLine("ATI");
                    try
                    {
                        Thread.Sleep(100);
                        // ReadExisting after a fixed 100 ms returns whatever has arrived. The
                        // identity reply must be complete by then and match exactly, with or
                        // without a trailing CR LF.
                        string dati = serialPort1.ReadExisting();
                        if (dati == "JallaLio HW" || dati == "JallaLio HW\r\n")
                        {
                            toolStripStatusLabel2.Text = stringaporta;
                            serialPort1.Close();
                            break;
                        }
                        else
                        {
                            serialPort1.Close();
                            continue;
                        }
                    }
                    catch (TimeoutException)
                    {
                        serialPort1.Close();
                        continue;
                    }


                }
                catch (InvalidOperationException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
                catch (ArgumentException)
                {
                }
                catch (Exception ex)
                {
                    // Open failures of the expected kinds are swallowed by the catches above and
                    // the next port is tried. Any other exception ends the whole search.
                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    if (serialPort1.IsOpen) { serialPort1.Close(); }
                    return;
                }
            }

            // No port matched, so the search state becomes none and the check below reports the
            // error.
            if (toolStripStatusLabel2.Text == "searching...")
            {
                toolStripStatusLabel2.Text = "none";
            }

            if (toolStripStatusLabel2.Text == "none")
            {
                MessageBox.Show("Impossible to find programmer\nPlease verify USB programmer connection", "Communication error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            serialPort1.Open();
            serialPort1.DiscardInBuffer();
            // Same timing as the identity query: the answer must be complete within 100 ms, and
            // any other text means TXP is not supported.
            serialPort1.WriteLine("SUPTXP");

            try
            {
                Thread.Sleep(100);
                string dati = serialPort1.ReadExisting();
                if (dati == "TXP supportato" || dati == "TXP supportato\r\n") { txpsupported = true; }
                else { txpsupported = false; }
                serialPort1.Close();
            }
            catch (Exception)
            {
                serialPort1.Close();
                MessageBox.Show("Problems with programmer\nPlease verify USB programmer connection", "Communication error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }


            // Every code except "0C" follows the handshaken path; "0C" goes to the else branch
            // below.
            if (pcbcode != "0C")
            {

                try
                {
                    serialPort1.Open();
                    // RESET is not confirmed. The 2 s pause lets the programmer restart before the
                    // configuration commands, each of which must answer OK or the run throws.
                    serialPort1.WriteLine("RESET");
                    Thread.Sleep(2000);
                    InviaComando("SET MASK 0 FFE0");
                    InviaComando("SET FILTER 0 FFE0");
                    InviaComando("SET BRP 60");
                    InviaComando("SET PHSEG1 4");
                    InviaComando("SET PHSEG2 4");
                    // SET MODE N is sent without waiting for OK; the 200 ms pause gives it time
                    // before ATO.
                    serialPort1.WriteLine("SET MODE N");
                    Thread.Sleep(200);
                    InviaComando("ATO");

                    //verifica LED rosso
                    if (MessageBox.Show("Please check device LED status: is it red fast blinking?", "Device setup process", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    {
                        if (MessageBox.Show("Please check device LED status: is it yellow slow blinking?", "Device setup process", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                        {
                            if (MessageBox.Show("Please check device LED status: is it off or green or red?", "Device setup process", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                MessageBox.Show("Please press device micro button for 5 seconds then release.\nDone?", "Device setup process", MessageBoxButtons.YesNo, MessageBoxIcon.None);
                            }

                        }

                    }

                    //forzatura stato di comunicazione 307
                    for (int conta = 0; conta < 500; conta++)
                    {
                        TrasmettiBrutalmente("TX 1234-1122334455667788");
                    }

                    //verifica presenza dispositivo nel sistema non usa inviacomando perchè la CAN è bloccata
                    Thread.Sleep(1000);



                    //fase preliminare per compatibilità vecchi device
                    string risposta = "";
                    try
                    {
                        serialPort1.DiscardOutBuffer();
                        // InviaComando consumes the programmer's OK. The target's reply arrives as
                        // the next line, and ReadLine reads it within the 5 s timeout set inside
                        // InviaComando.
                        InviaComando("TX FF80-0000000000080000");
                        risposta = serialPort1.ReadLine();
                    }
                    catch (Exception)
                    {
                        throw new ApplicationException("Device don't reply to programming request\nPlease verify CAN bus connections and device jumper setting if required");
                    }

                    //analisi risposta device in presenza di richiesta XX
                    //0=normale 1=RaceCAN tipo A 2=RaceCAN tipo B

                    int devicetype = 0;
                    int devicelength = 0;
                    int packettype = 0;
                    // Only a 21-character reply with "08" at offset 15 is examined further.
                    // Characters 13-14 give devicelength and characters 19-20 give packettype,
                    // both read as hex.
                    if (risposta.Length == 21 && risposta.Substring(15, 2) == "08")
                    {
                        devicelength = (int)UInt32.Parse(risposta.Substring(13, 2), System.Globalization.NumberStyles.HexNumber);
                        packettype = (int)UInt32.Parse(risposta.Substring(19, 2), System.Globalization.NumberStyles.HexNumber);

                        // devicelength is parsed from hex, so it equals 23 only when those
                        // characters are "17".
                        if (devicelength == 23 && pcbcode == "06" && risposta.Substring(7, 2) == "06")
                        {
                            if (risposta.Substring(9, 2) == "06") { devicetype = 1; } //RaceCAN primo tipo
                            if (risposta.Substring(9, 2) == "0B") { devicetype = 2; } //RaceCAN secondo tipo
                        }

                        // For example, a devicelength of 0x10 with packettype 0x41 gives 16 < 23
                        // and 0x41 & 0x40 != 0, so devicetype becomes 2.
                        if (devicelength < 23 && (packettype & 0x40) != 0) { devicetype = 2; } //dispositivo "prima generazione" = RaceCAN secondo tipo

                    }


                    string tipo_racecan = "";

                    switch (devicetype)
                    {
                        //catena comandi riguarda PCBCODE BOMCODE
                        case 0:
                            risposta = "";
                            try
                            {
                                serialPort1.DiscardOutBuffer();
                                // With pcbcode "06" and bomcode "0B", the request ends in 060B and
                                // the reply must be exactly FFE0-000102000004060B.
                                InviaComando("TX FF80-000000000004" + pcbcode + bomcode);
                                Thread.Sleep(1000);
                                //seconda richiesta necessaria al vecchio RaceCAN
                                InviaComando("TX FF80-000000000004" + pcbcode + bomcode);
                                risposta = serialPort1.ReadLine();

                            }
                            catch (Exception)
                            {
                                throw new ApplicationException("Device don't reply to programming request\nPlease verify CAN bus connections and device jumper setting if required");
                            }

                            if (risposta != "FFE0-000102000004" + pcbcode + bomcode)
                            {
                                throw new ApplicationException("Data file incompatible with device connected");
                            }
                            break;

                        case 1:
                            risposta = "";
                            try
                            {
                                serialPort1.DiscardOutBuffer();
                                InviaComando("TX FF80-0000000000040606");
                                Thread.Sleep(1000);
                                //seconda richiesta necessaria al vecchio RaceCAN
                                InviaComando("TX FF80-000000000004060B");
                                // The code assumes 060B. A reply of FFE0-15 makes it ask again
                                // with 0606 and expect that code instead.
                                tipo_racecan = "060B";
                                risposta = serialPort1.ReadLine();
                                if (risposta == "FFE0-15")
                                {
                                    InviaComando("TX FF80-0000000000040606");
                                    tipo_racecan = "0606";
                                    risposta = serialPort1.ReadLine();
                                }

                            }
                            catch
                            {
                                throw new ApplicationException("Device don't reply to programming request\nPlease verify CAN bus connections and device jumper setting if required");
                            }

                            // tipo_racecan holds whichever code was asked for last, so the
                            // expected reply follows the retry.
                            if (risposta != "FFE0-000102000004" + tipo_racecan)
                            {
                                throw new ApplicationException("Data file incompatible with device connected");
                            }
                            break;
                        case 2:
                            risposta = "";
                            try
                            {
                                serialPort1.DiscardOutBuffer();
                                InviaComando("TX FF80-000000000004060B");
                                Thread.Sleep(1000);
                                //seconda richiesta necessaria al vecchio RaceCAN
                                InviaComando("TX FF80-0000000000040606");

                                risposta = serialPort1.ReadLine();
                                // This case mirrors the one above with the order reversed: 0606 is
                                // assumed first and 060B is the retry.
                                tipo_racecan = "0606";
                                if (risposta == "FFE0-15")
                                {
                                    InviaComando("TX FF80-000000000004060B");
                                    tipo_racecan = "060B";
                                    risposta = serialPort1.ReadLine();
                                }

                            }
                            catch (Exception)
                            {
                                throw new ApplicationException("Device don't reply to programming request\nPlease verify CAN bus connections and device jumper setting if required then retry");
                            }

                            if (risposta != "FFE0-000102000004" + tipo_racecan)
                            {
                                throw new ApplicationException("Data file incompatible with device connected");
                            }
                            break;
                    }

                    progressBar1.Value = 0;
                    // numeroLinee includes the code lines, so the bar is not quite full when the
                    // data lines run out.
                    progressBar1.Maximum = numeroLinee;
                    progressBar1.Step = 1;


                    if (txpsupported == false) //solo trasmissione programma ASCII
                    {



                        // SET MODE PON is not confirmed; the 200 ms pause comes before the first
                        // data line.
                        serialPort1.WriteLine("SET MODE PON");
                        Thread.Sleep(200);
                        try
                        {
                            using (StreamReader sr = new StreamReader(openFileDialog1.FileName))
                            {
                                string linecode = "";
                                string lineread = "";
                                string pezzo1 = "";
                                string linecode2 = "";
                                string pezzo2 = "";
                                string ricevuto = "";
                                char[] cc = new char[7];
                                int tentativi_scrittura;
                                int acck;

                                while ((lineread = sr.ReadLine()) != null)
                                {
                                    // The PCBCODE line marks the end of the program data. Every
                                    // line before it is paired with the line that follows.
                                    if (lineread.Substring(0, 7) == "PCBCODE")
                                    {
                                        break;
                                    }
                                    // Each line is split on spaces. The first field is sent after
                                    // TX, and the second is the seven characters expected back.
                                    linecode = lineread.Split(new char[] { ' ' })[0];
                                    pezzo1 = lineread.Split(new char[] { ' ' })[1];
                                    lineread = sr.ReadLine();
                                    linecode2 = lineread.Split(new char[] { ' ' })[0];
                                    pezzo2 = lineread.Split(new char[] { ' ' })[1];

                                    //trasmetto finchè non ho risposta compatibile
                                    tentativi_scrittura = 0;
                                    // Each pair is sent up to five times. Any exception in the
                                    // try, whether a timeout, a mismatch or a port error, uses up
                                    // one attempt.
                                    while (tentativi_scrittura != 5)
                                    {
                                        try
                                        {
                                            serialPort1.WriteLine("TX " + linecode);

                                            //attesa data
                                            acck = 0;
                                            // Polls in 1 ms sleeps and gives up after 1000 polls.
                                            // Sleep granularity can make the real wait longer than
                                            // one second.
                                            while (serialPort1.BytesToRead < 7)
                                            {
                                                Thread.Sleep(1);
                                                acck++;
                                                if (acck > 1000) { throw new ApplicationException("Timeout in attesa conferma prima parte comando scrittura"); }

                                            }
                                            // Exactly seven characters are read and compared with
                                            // the expected field; a mismatch throws and leads to a
                                            // retry.
                                            serialPort1.Read(cc, 0, 7);
                                            ricevuto = new string(cc);
                                            if (ricevuto != pezzo1)
                                            { throw new ApplicationException("La risposta alla prima parte del comando di scrittura ha un valore inatteso /nera atteso: " + ricevuto + "Ho ricevuto:" + pezzo1); }

                                            serialPort1.WriteLine("TX " + linecode2);
                                            Thread.Sleep(6);
                                            //attesa data
                                            acck = 0;
                                            while (serialPort1.BytesToRead < 7)
                                            {
                                                Thread.Sleep(1);
                                                acck++;
                                                if (acck > 1000) { throw new ApplicationException("Timeout in attesa conferma seconda parte comando scrittura"); }

                                            }
                                            serialPort1.Read(cc, 0, 7);
                                            ricevuto = new string(cc);
                                            if (ricevuto != pezzo2)
                                            { throw new ApplicationException("La risposta alla seconda parte del comando di scrittura ha un valore inatteso /nera atteso: " + ricevuto + "Ho ricevuto:" + pezzo2); }

                                            break;
                                        }
                                        catch
                                        {
                                            tentativi_scrittura++;
                                        }
                                    }

                                    // After five failed attempts the programmer is reset and the
                                    // run stops, leaving the device part way through programming.
                                    if (tentativi_scrittura == 5)
                                    {
                                        serialPort1.WriteLine("RESET");
                                        MessageBox.Show("Communciation error during write process\nPlease verify CAN bus connections then retry", "Communication error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        serialPort1.Close();
                                        return;
                                    }

                                    // Two steps per pair because the pair used two file lines,
                                    // keeping pace with numeroLinee.
                                    progressBar1.PerformStep();
                                    progressBar1.PerformStep();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                            serialPort1.Close();
                            return;
                        }

                    }
                    else
                    {

                        try
                        {
                            using (StreamReader sr = new StreamReader(openFileDialog1.FileName))
                            {
                                string trasmetti = "";
                                string lineread = "";
                                string montato = "";
                                string address = "";
                                bool finefile = false;
                                int accodati = 0;

                                do
                                {
                                    lineread = sr.ReadLine();


                                    if (lineread == null)
                                    { throw new ApplicationException("Unexpected end of file"); }

                                    // The PCBCODE line ends the loop; it still passes through the
                                    // flush test below, so the last pending batch is sent.
                                    if (lineread.Substring(0, 7) == "PCBCODE") 
                                    { 
                                        finefile = true; 
                                    }
                                    else if (lineread.StartsWith("FF80-"))
                                    {
                                        // The three hex pairs after "FF80-" are reversed to form
                                        // the address. If characters 5 to 10 are FF0700, the
                                        // address is 0007FF, which is 2047 and below the limit.
                                        address = lineread.Substring(9, 2) + lineread.Substring(7, 2) + lineread.Substring(5, 2);

                                       
                                        if(Int32.Parse(address,System.Globalization.NumberStyles.HexNumber)<2048)
                                        {
                                            // A record below 2048 is dropped together with its
                                            // partner line, and two steps keep the bar aligned.
                                            sr.ReadLine();
                                            progressBar1.PerformStep();
                                            progressBar1.PerformStep();
                                            continue;
                                        }

                                      

                                    }

                                    // A batch is flushed before it would pass 248 characters (the
                                    // line, one separator and the pending text), and also at the
                                    // end of the file.
                                    if ((lineread.Length + 1 + trasmetti.Length > 248) || finefile == true)
                                    {

                                        // The TXP command carries the record count and the records
                                        // joined by '|', with the spaces inside each record also
                                        // turned into '|'. The current line then starts the next
                                        // batch.
                                        montato = "TXP " + accodati.ToString() + " " + trasmetti;
                                        trasmetti = lineread.Replace(' ', '|');
                                        accodati = 1;
                                        progressBar1.PerformStep();
                                        if (InviaComando(montato) == false)
                                        {
                                            throw new ApplicationException("Impossible to complete command");

                                        }
                                    }
                                    else
                                    {

                                        if (trasmetti.Length > 0) { trasmetti = trasmetti + '|'; }
                                        trasmetti = trasmetti + lineread.Replace(' ', '|');
                                        accodati = accodati + 1;
                                        progressBar1.PerformStep();
                                    }
                                } while (finefile == false);

                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                            serialPort1.Close();
                            return;
                        }

                    }

                    // Switches the programmer out of program mode, sends the closing frame, which
                    // must be answered OK, and resets.
                    serialPort1.WriteLine("SET MODE POFF");
                    InviaComando("TX FF80-0000000000060000"); 
                    serialPort1.WriteLine("RESET");

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Communication error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    serialPort1.Close();
                    return;
                }

            }
            else //rimodifica per KIM
            {
                try
                {
                    serialPort1.Open();
                    serialPort1.WriteLine("RESET");
                    Thread.Sleep(2000);
                    InviaComando("SET MASK 0 FFE0");
                    InviaComando("SET FILTER 0 FFE0");
                    // Bit timing for "0C" boards is tried first: BRP 25 and phase segments of 3,
                    // in place of the BRP 60 and 4 used elsewhere.
                    InviaComando("SET BRP 25");
                    InviaComando("SET PHSEG1 3");
                    InviaComando("SET PHSEG2 3");
                    serialPort1.WriteLine("SET MODE N");

                    InviaComando("ATO");


                    serialPort1.WriteLine("SET MODE PON");
                    serialPort1.DiscardInBuffer();
                    // Sends the identity request and checks the reply itself instead of using
                    // InviaComando, since the reply is read as raw characters.
                    serialPort1.WriteLine("TX FF80-000000000004" + pcbcode + bomcode);

                    int rx_attese = 0;
                    // Polls 1 ms at a time for 21 characters. After 500 polls it reconfigures once
                    // with the BRP 60 timing and asks again, then gives up.
                    while (serialPort1.BytesToRead < 21)
                    {
                        Thread.Sleep(1);
                        rx_attese++;
                        if (rx_attese > 500)
                        {
                            serialPort1.WriteLine("RESET");
                            Thread.Sleep(2000);
                            InviaComando("SET MASK 0 FFE0");
                            InviaComando("SET FILTER 0 FFE0");
                            InviaComando("SET BRP 60");
                            InviaComando("SET PHSEG1 4");
                            InviaComando("SET PHSEG2 4");
                            serialPort1.WriteLine("SET MODE N");

                            InviaComando("ATO");


                            serialPort1.WriteLine("SET MODE PON");
                            serialPort1.DiscardInBuffer();
                            serialPort1.WriteLine("TX FF80-000000000004" + pcbcode + bomcode);

                            rx_attese = 0;
                            while (serialPort1.BytesToRead < 21)
                            {
                                Thread.Sleep(1);
                                rx_attese++;
                                if (rx_attese > 500)
                                {
                                    throw new ApplicationException("No reply from device");
                                }
                            }

                        }
                    }
                    char[] ccc = new char[128];
                    // Reads the 21-character identity reply. Offsets 17-18 must hold pcbcode and
                    // offsets 19-20 must hold bomcode.
                    serialPort1.Read(ccc, 0, 21);
                    string dati = new string(ccc);
                    if (dati.Substring(17, 2) != pcbcode || dati.Substring(19, 2) != bomcode) { throw new ApplicationException("Data file incompatible with device connected"); }
                  



                    using (StreamReader sr = new StreamReader(openFileDialog1.FileName))
                    {
                        Int32 totale = 0;

                        progressBar1.Value = 0;
                        progressBar1.Maximum = numeroLinee;
                        progressBar1.Step = 1;

                        string linextx;

                        while ((linextx = sr.ReadLine()) != null)
                        {
                            if (linextx.Substring(0, 7) == "PCBCODE")
                            {
                                break;
                            }
                            // The text after the first dash is the data, read as hex byte pairs. A
                            // line without a dash throws here, and the outer catch reports it.
                            string dd = linextx.Split(new char[] { '-' })[1];

                            int numeroByte = dd.Length / 2;

                            for (int xx = 0; xx < numeroByte; xx++)
                            {
                                // Every data byte is added to totale; the integer division ignores
                                // an odd trailing digit.
                                totale = totale + Int32.Parse(dd.Substring(xx * 2, 2), System.Globalization.NumberStyles.HexNumber);
                            }

                            // Lines are sent without waiting for any reply; the checksum exchange
                            // at the end is the only confirmation.
                            serialPort1.WriteLine("TX " + linextx);
                            progressBar1.PerformStep();

                        }
                        // Any echoes gathered during streaming are dropped, so the read below gets
                        // the checksum reply.
                        serialPort1.DiscardInBuffer();

                        // For example, data "0102" and "FF" give totale 1 + 2 + 255 = 258, so the
                        // line is FF80-FB00000102.
                        string linechecksum = "FF80-FB" + totale.ToString("X8");
                        serialPort1.WriteLine("TX " + linechecksum);
                        rx_attese = 0;
                        while (serialPort1.BytesToRead < 15)
                        {
                            Thread.Sleep(1);
                            rx_attese++;
                            if (rx_attese > 500)
                            {
                                throw new ApplicationException("No reply from device");
                             
                            }
                        }
                        Array.Clear(ccc, 0, ccc.Length);
                        serialPort1.Read(ccc, 0, 15);
                        dati = new string(ccc);
                        // The first ten characters after the first dash in the reply must equal FB
                        // followed by the eight checksum digits.
                        string finale = dati.Split(new char[] { '-' })[1].Substring(0,10);
                        string atteso = linechecksum.Split(new char[] { '-' })[1];
                        if (atteso != finale) 
                        { 
                            throw new ApplicationException("Checksum check failed");
                        }



                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Communication error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    serialPort1.Close();
                    return;

                }
            }

            MessageBox.Show("Programming complete", "Programming", MessageBoxButtons.OK, MessageBoxIcon.Information);
            // Reached only after either CAN branch finishes without an exception.
            progressBar1.Value = 0;
            serialPort1.Close();


             

        }

    

        /// <summary>
        /// Builds a 7-byte ack frame by hand with no stuffing: the header, a type byte of 0x80 plus
        /// last_frmid_rx, a zero length, and a checksum. KIMparse treats the 0x80 type nibble as an
        /// ack.
        /// </summary>
        private void KIMsendack(SerialPort port)
        {
            //PACKET_TYPE_KIM_SIMPLE_ACK_REQUEST=0x40;
            //PACKET_TYPE_KIM_ACK_NACK = 0x80;

            byte[] data = new byte[7] { 0xA4,0xF8,4,(byte)(0x80 + last_frmid_rx),0,0,0 };
            // 0x19C is 0xA4 + 0xF8, so the negated low byte covers every earlier byte. With
            // last_frmid_rx 5: 0x19C + 4 + 0x85 = 0x225, and the checksum byte is 0xDB.
            data[6] = (byte)((-1 * (0x19C + 0x04 + data[3]))&0xFF);
            port.Write(data, 0, 7);

        }


        /// <summary>
        /// Sends a message and waits for its ack, up to three times. All three attempts use the
        /// same frmid_counter; on success KIM_receive_ack has already advanced it.
        /// </summary>
        bool SendKIM(SerialPort port, byte[] msg)
        {
            
            int attempts = 0;

            while (true)
            {
                // Drains unread input byte by byte, so an old frame cannot be taken as this
                // message's ack.
                while(port.BytesToRead>0)
                {
                     port.ReadByte();
                }

                KIM_trasmit(msg, port);

                // Waits until the driver has sent everything, so the ack timeout starts after the
                // frame has gone out.
                while (port.BytesToWrite > 0) { Thread.Sleep(1); }

                if (KIM_receive_ack(port) == true) {  return true; }

                attempts = attempts + 1;
                if(attempts>=3)  { break; }

            }

            // After three failures the frame id still advances, so the next message uses a new id.
            IncrementaFrmid();
            return false;

        }


        /// <summary>
        /// Collects a 7-byte ack, allowing for partial reads. A read that returns nothing for 300
        /// ms uses up one of seven waits, so giving up takes at least about 2.1 s.
        /// </summary>
        bool KIM_receive_ack(SerialPort port)
        {
            port.ReadTimeout = 300;

            int len = 7;
            byte[] data = new byte[16];
            int totale = 0;
            int totale_rd = 0;
            int attese_rd = len;

            
            while (true)
            {

                
                try
                {
                    // Each read asks only for the bytes still missing, placed after the ones
                    // already received.
                    totale_rd = port.Read(data, totale, len);
                    len = len - totale_rd;
                    totale = totale + totale_rd;

                    if (len < 1) { break; }

                }
                catch (TimeoutException) 
                {
                    attese_rd--;
                    if(attese_rd==0){ break; }
                }

            }

            // Fewer than 7 bytes counts as no ack.
            if (len > 0) { return false; }
            

            // Only a matching ack advances frmid_counter; a NACK or any other frame returns false
            // so SendKIM can retry.
            if (KIMparse(data, totale) == KIM_ParseResult.KIM_ACK)
            {
                IncrementaFrmid();
                return true;

            }
            return false;
            
        }

        void IncrementaFrmid()
        {
            frmid_counter += 1;
            // Wraps within four bits: 15 + 1 = 16, and 16 & 0x0F = 0.
            frmid_counter = frmid_counter & 0x0F;
        }


        /// <summary>
        /// Frames msg as: 0xA4 0xF8 0x04, frame id, a two-byte big-endian length, the payload, then
        /// a checksum equal to the negated sum of all earlier bytes. The frame is then byte-stuffed
        /// and written. Payloads up to 93 bytes fit in outbuf. The 30-byte message is the longest
        /// here: its frame is 37 bytes and at most 73 after stuffing, within outbuf_final.
        /// </summary>
        void KIM_trasmit(byte[] msg, SerialPort port)
        {
            int checksum=0;
 
            int x=0;
            byte[] outbuf= new byte[100];
            byte[] outbuf_final= new byte[100];

            outbuf[0]=0xA4;
            outbuf[1]=0xF8;
            outbuf[2]=0x04;
            outbuf[3]=(byte)frmid_counter;
            
            // Length bytes: a 30-byte msg gives 0x00 and 0x1E.
            outbuf[4]=(byte)(msg.Length/256);
            outbuf[5]=(byte)(msg.Length%256);
            
            for(x=0;x<msg.Length;x++)
            {
                outbuf[6+x]=msg[x];
            }
            
            //calcolo checksum
            for(x=0;x<6+msg.Length;x++)
            {
                // For payload 0F 00 00 01 BB with frame id 0, the bytes sum to 0x270, so the
                // checksum byte is 0x90.
                checksum=checksum-outbuf[x];
            }
            outbuf[x]=(byte)(checksum&0xFF);
            //aggiorno lunghezza (checksum compresa)
            x++;
            //encapsulamento con sostituzioni
            int filled = 0;

            // Only the leading 0xA4 goes out raw, so a receiver can take every other 0xA4 as the
            // start of a frame.
            outbuf_final[filled++] = 0xA4;
            int y;
            for (y = 1; y < x; y++)
            {
                // 0xA4 inside the frame becomes 1B 53, and 0x1B itself becomes 1B 1B. KIMparse
                // undoes both.
                if(outbuf[y]==0xA4)
                {
                    outbuf_final[filled++] = 0x1B;
                    outbuf_final[filled++] = 0x53;
                    
                }
                else if(outbuf[y]==0x1B)
                {
                    outbuf_final[filled++] = 0x1B;
                    outbuf_final[filled++] = 0x1B;
                 
                }
                else
                {
                    outbuf_final[filled++] = outbuf[y];

                }
                
            
            }

   

            port.Write(outbuf_final, 0, filled);



    
        }

        /// <summary>
        /// Removes the byte stuffing, then scans for a frame header and classifies the first frame
        /// it can read. A data frame with a good checksum updates last_frmid_rx and is reported as
        /// bootme or erase reply by its payload bytes. An ack counts only if its id matches
        /// frmid_counter. Everything else gives KIM_NULL.
        /// </summary>
        KIM_ParseResult KIMparse(byte[] buffer, int byte_qty)
        {
        


            if (byte_qty == 0) { return KIM_ParseResult.KIM_NULL; }


            int checksum = 0;

            // Destuffing never adds bytes, so a buffer twice the input size is always large
            // enough; bytes past dest_idx stay zero.
            byte[] destinazione = new byte[byte_qty*2];
            int dest_idx = 0;

            bool found_stuffing= false;


            for (int x = 0; x < byte_qty; x++)
            {
                if (found_stuffing == true)
                {
                    found_stuffing = false;
                    if (buffer[x] == 0x53) { destinazione[dest_idx++] = 0xA4; }
                    else if (buffer[x] == 0x1B) { destinazione[dest_idx++] = 0x1B; }
                    else
                    {
                        // This throw is outside the try below, so bad stuffing reaches the caller
                        // instead of becoming KIM_NULL.
                        throw new ApplicationException("Detected bad stuffing in message");
                    }

                }
                else
                {
                    if (buffer[x] == 0x1B) { found_stuffing = true; }
                    else { destinazione[dest_idx++] = buffer[x]; }

                }

            }

            buffer = destinazione;


            try
            {
                // The scan runs to the original byte count, which may pass dest_idx into zeroed
                // bytes. Any index beyond the array throws and is swallowed, giving KIM_NULL.
                for (int x = 0; x < byte_qty; x++)             //cerco header a0 f8
                {

                    if (buffer[x] == 0xA4) //captured HEADER
                    {
                        checksum = 0;
                        checksum -= 0xA4;

                        if (buffer[x + 1] == 0xF8 && buffer[x + 2] == 0x04)
                        {
                            checksum -= 0xF8;
                            checksum -= 0x04;
                            int payload_len = 0;
                            checksum-=buffer[x + 3];
                            // The high nibble of byte 3 is the frame type and the low nibble is
                            // the frame id.
                            switch (buffer[x + 3] & 0xF0) //reading message type nibble
                            {
                                case 0x00:
                                    payload_len = buffer[x + 4] * 256;
                                    checksum -= buffer[x + 4];

                                    payload_len += buffer[x + 5];
                                    checksum -= buffer[x + 5];

                                    int y = x + 6;
                                    // Subtracts payload_len bytes starting at offset 6; y then
                                    // points at the checksum byte.
                                    while (payload_len-- != 0)
                                    {
                                        checksum -= buffer[y++];

                                    }

                                    // A failed checksum breaks out of the switch and the scan
                                    // moves on to the next 0xA4.
                                    if ((checksum&0xFF) == buffer[y])
                                    {
                                        last_frmid_rx = (buffer[x + 3] & 0x0F);

                                        // The payload's first byte 0x0F marks the message set; its
                                        // second byte picks the result.
                                        if (buffer[x + 6] == 0x0f) //KIM protocol
                                        {
                                            switch (buffer[x + 7]) //prot type
                                            {
                                                case 0x01:
                                                    return KIM_ParseResult.KIM_BOOTME;


                                                case 0x03:
                                                    return KIM_ParseResult.KIM_CANC_REPLY;

                                                default:
                                                    return KIM_ParseResult.KIM_NULL;



                                            }
                                        }
                                        return KIM_ParseResult.KIM_NULL;

                                    }
                                    break;

                                case 0x80:
                                    // The ack case checks only the frame id against frmid_counter;
                                    // its checksum is not examined.
                                    if ((buffer[x + 3] & 0x0F) == frmid_counter)
                                    {
                                        return KIM_ParseResult.KIM_ACK;
                                    }
                                    return KIM_ParseResult.KIM_NULL;

                                case 0x90:
                                    return KIM_ParseResult.KIM_NACK;
                                    
                            }
                        }
                    }
                }
            }

            catch (Exception)
            {
            }



            return KIM_ParseResult.KIM_NULL;



        }



        private void Form1_Load(object sender, EventArgs e)
        {
            // Creates the port chooser once; the .fwp branch of button2_Click needs it to exist.
            fsp = new FormSceltaPorta();
        }

    }
}
