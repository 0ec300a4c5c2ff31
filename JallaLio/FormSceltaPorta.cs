using System.IO.Ports;
using System.Windows.Forms;

namespace JallaLio
{
    /// <summary>
    /// Asks for the serial port of the KIM unit. Form1 reads the choice from comboBoxPorte after
    /// ShowDialog returns OK.
    /// </summary>
    public partial class FormSceltaPorta : Form
    {
        public FormSceltaPorta()
        {
            InitializeComponent();
            comboBoxPorte.Items.AddRange(SerialPort.GetPortNames());
        }
    }
}
