/*
 * Collects one serial command from the user in a small modal dialog. The typed text is parsed as
 * hexadecimal or as text, depending on the type that ShowInputDialog sets. ShowInputDialog fills
 * the label and the text, shows the dialog, then returns the Command field, which the OK and
 * Cancel handlers set before closing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DorsaBex.IMan
{
    /// <summary>
    /// Small top-most dialog to type a command, as hexadecimal digits or as ASCII text with $XX
    /// escapes. A malformed fragment is selected and the dialog stays open.
    /// </summary>
    public class BinaryCommandDialog : Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox CommandTextBox;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button CancelButton;

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.CommandTextBox = new System.Windows.Forms.TextBox();
            this.OKButton = new System.Windows.Forms.Button();
            this.CancelButton = new System.Windows.Forms.Button();

            this.SuspendLayout();
            this.label1.Location = new System.Drawing.Point(4, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(150, 20);
            this.CommandTextBox.Location = new System.Drawing.Point(4, 27);
            this.CommandTextBox.Name = "CommandTextBox";
            this.CommandTextBox.Size = new System.Drawing.Size(150, 23);
            this.CommandTextBox.TabIndex = 0;
            this.OKButton.Location = new System.Drawing.Point(82, 56);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(72, 37);
            this.OKButton.TabIndex = 1;
            this.OKButton.Text = "OK";
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            this.CancelButton.Location = new System.Drawing.Point(4, 56);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(72, 37);
            this.CancelButton.TabIndex = 2;
            this.CancelButton.Text = "Cancel";
            this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            this.ClientSize = new Size(161, 96);
            this.ControlBox = false;
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.CommandTextBox);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BinaryCommandDialog";
            this.Text = "Command edit";
            this.TopMost = true;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Stays null unless OK parses the text successfully; Cancel sets it back to null.
        /// </summary>
        public SerialCommand Command;
        /// <summary>
        /// Set by ShowInputDialog before the dialog is shown; OK parses the text with this type.
        /// </summary>
        public SerialCommand.SerialCommandType Type;

        public BinaryCommandDialog()
        {
            InitializeComponent();
            // Centered after InitializeComponent, once ClientSize is known.
            Utils.CenterWindow(this);
        }

        /// <summary>
        /// Returns the typed command on OK, or null on Cancel. The text starts from current when
        /// one is given.
        /// </summary>
        public static SerialCommand ShowInputDialog(SerialCommand current, SerialCommand.SerialCommandType type)
        {
            BinaryCommandDialog bcd = new BinaryCommandDialog();
            bcd.Type = type;
            bcd.label1.Text = (type == SerialCommand.SerialCommandType.HEX) ? "Hexadecimal data:" : "Text ($XX for a byte):";
            if (current != null)
            {
                // A new command is built from the current bytes with the requested type, so the
                // text appears in that format while current keeps its own Type.
                SerialCommand shown = new SerialCommand(current.Data);
                shown.Type = type;
                bcd.CommandTextBox.Text = shown.ToString();
            }
            // Blocks until a handler calls Close; with ControlBox false the two buttons are the
            // shown way to close it.
            bcd.ShowDialog();
            bcd.Dispose();
            return bcd.Command;
        }

        private void OKButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                // A CommandFormatException skips Close, so the dialog stays open and Command keeps
                // its previous value.
                Command = new SerialCommand(CommandTextBox.Text, Type);
                this.Close();
            }
            catch (SerialCommand.CommandFormatException cfe)
            {
                CommandTextBox.Focus();
                CommandTextBox.Select(cfe.Position, cfe.Length);
            }
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            Command = null;
            this.Close();
        }
    }
}
