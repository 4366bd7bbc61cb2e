/*
 * Presents a modal picker over the predefined serial commands held in
 * SerialCommand.PredefinedCommands, grouped by category name. On Load, SetupLists binds the
 * category keys and fills the command list for the first key. Choosing a category stores its key
 * in Category and rebinds the command list. Choosing a command sets Command, which updates the
 * type label and the preview box. OK keeps that command unless its Data is empty, Cancel clears
 * it, and ShowInputDialog returns whatever Command holds once the dialog closes. New and Delete
 * edit the shared command store and then rebind both lists, while two orientation handlers switch
 * between a wide layout and a tall layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static DorsaBex.IMan.CEAPI;
using ScreenOrientation = DorsaBex.IMan.CEAPI.ScreenOrientation;

namespace DorsaBex.IMan
{
    public class CommandSelectionDialog : Form
    {
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.TextBox CommandPreviewTextBox;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button DeleteCommandButton;
        private System.Windows.Forms.Button NewCommandButton;
        private System.Windows.Forms.ListBox CommandListBox;
        private System.Windows.Forms.ListBox CategoryListBox;
        private System.Windows.Forms.Button CancelButton;
        private System.Windows.Forms.Label CommandTypeLabel;

        /// <summary>
        /// Disposes the component container only on an explicit dispose and only when it exists,
        /// then lets Form release the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the wide layout, whose positions and sizes match the horizontal orientation
        /// handler, and hooks Load to SetupLists so the lists are bound before the form is first
        /// shown.
        /// </summary>
        private void InitializeComponent()
        {
            this.CommandPreviewTextBox = new System.Windows.Forms.TextBox();
            this.OKButton = new System.Windows.Forms.Button();
            this.DeleteCommandButton = new System.Windows.Forms.Button();
            this.NewCommandButton = new System.Windows.Forms.Button();
            this.CommandListBox = new System.Windows.Forms.ListBox();
            this.CategoryListBox = new System.Windows.Forms.ListBox();
            this.CancelButton = new System.Windows.Forms.Button();
            this.CommandTypeLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            this.CommandPreviewTextBox.Enabled = false;
            this.CommandPreviewTextBox.Location = new System.Drawing.Point(53, 3);
            this.CommandPreviewTextBox.Name = "CommandPreviewTextBox";
            this.CommandPreviewTextBox.Size = new System.Drawing.Size(199, 23);
            this.CommandPreviewTextBox.TabIndex = 0;
            this.OKButton.Location = new System.Drawing.Point(258, 3);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(57, 43);
            this.OKButton.TabIndex = 2;
            this.OKButton.Text = "OK";
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            this.DeleteCommandButton.Location = new System.Drawing.Point(258, 156);
            this.DeleteCommandButton.Name = "DeleteCommandButton";
            this.DeleteCommandButton.Size = new System.Drawing.Size(57, 25);
            this.DeleteCommandButton.TabIndex = 6;
            this.DeleteCommandButton.Text = "Delete";
            this.DeleteCommandButton.Click += new System.EventHandler(this.DeleteCommandButton_Click);
            this.NewCommandButton.Location = new System.Drawing.Point(258, 125);
            this.NewCommandButton.Name = "NewCommandButton";
            this.NewCommandButton.Size = new System.Drawing.Size(57, 25);
            this.NewCommandButton.TabIndex = 7;
            this.NewCommandButton.Text = "New";
            this.NewCommandButton.Click += new System.EventHandler(this.NewCommandButton_Click);
            this.CommandListBox.Location = new System.Drawing.Point(116, 35);
            this.CommandListBox.Name = "CommandListBox";
            this.CommandListBox.Size = new System.Drawing.Size(136, 146);
            this.CommandListBox.TabIndex = 9;
            this.CommandListBox.SelectedIndexChanged += new System.EventHandler(this.CommandListBox_SelectedIndexChanged);
            this.CategoryListBox.Location = new System.Drawing.Point(3, 35);
            this.CategoryListBox.Name = "CategoryListBox";
            this.CategoryListBox.Size = new System.Drawing.Size(107, 146);
            this.CategoryListBox.TabIndex = 8;
            this.CategoryListBox.SelectedIndexChanged += new System.EventHandler(this.CategoryListBox_SelectedIndexChanged);
            this.CancelButton.Location = new System.Drawing.Point(258, 52);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(57, 25);
            this.CancelButton.TabIndex = 10;
            this.CancelButton.Text = "Cancel";
            this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            this.CommandTypeLabel.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.CommandTypeLabel.Location = new System.Drawing.Point(3, 4);
            this.CommandTypeLabel.Name = "CommandTypeLabel";
            this.CommandTypeLabel.Size = new System.Drawing.Size(44, 23);
            this.AutoScaleDimensions = new System.Drawing.SizeF(96.0F, 96.0F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(318, 187);
            this.Controls.Add(this.CommandTypeLabel);
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.CommandListBox);
            this.Controls.Add(this.CategoryListBox);
            this.Controls.Add(this.NewCommandButton);
            this.Controls.Add(this.DeleteCommandButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.CommandPreviewTextBox);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CommandSelectionDialog";
            this.Text = "Command selection";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.CommandSelectionDialog_Load);
            this.ResumeLayout(false);
        }

        private SerialCommand _command;
        /// <summary>
        /// Setting Command refreshes the type label and the preview in the same step, so every
        /// selection path (list click, OK, Cancel) keeps label, preview and value in sync.
        /// </summary>
        public SerialCommand Command
        {
            get { return _command; }
            set
            {
                _command = value;
                if (_command != null)
                {
                    // A Type other than ASCII or HEX leaves the previous label text in place.
                    switch (_command.Type)
                    {
                        case SerialCommand.SerialCommandType.ASCII:
                            CommandTypeLabel.Text = "ASCII";
                            break;
                        case SerialCommand.SerialCommandType.HEX:
                            // HEX commands are shown with the label text "BIN".
                            CommandTypeLabel.Text = "BIN";
                            break;
                    }
                    SetCommandText(_command.ToString());
                }
                else
                {
                    // A null command blanks both the label and the preview.
                    CommandTypeLabel.Text = "";
                    ClearCommandText();
                }
            }
        }

        /// <summary>
        /// Blocks in ShowDialog until the form closes, then reads Command before Dispose. The
        /// result is null after Cancel, or after OK when the selected command has empty Data.
        /// </summary>
        public static SerialCommand ShowInputDialog()
        {
            CommandSelectionDialog csd = new CommandSelectionDialog();
            csd.ShowDialog();

            SerialCommand command = csd.Command;
            csd.Dispose();
            return command;
        }

        /// <summary>
        /// Static, so each new dialog replaces the detector of any earlier instance.
        /// </summary>
        private static OrientationDetector orientation_detector;
        public CommandSelectionDialog()
        {
            InitializeComponent();

            // initialize orientation detection
            orientation_detector = new OrientationDetector(this);
            // Both handlers are attached before Check runs, so the check of the current mode
            // happens with the handlers already in place.
            orientation_detector.OrientationChangedToHorizontal +=
                new OrientationDetector.OrientationChangedHandler(this.orientation_detector_OrientationChangedToHorizontal);
            orientation_detector.OrientationChangedToVertical +=
                new OrientationDetector.OrientationChangedHandler(this.orientation_detector_OrientationChangedToVertical);

            // check current mode
            orientation_detector.Check();
        }

        /// <summary>
        /// Restores the wide layout from InitializeComponent: buttons in a column on the right and
        /// a 318x187 client area.
        /// </summary>
        private void orientation_detector_OrientationChangedToHorizontal(Object sender, ScreenOrientation previous_orientation, ScreenOrientation current_orientation)
        {
            // update UI after orientation changed
            this.SuspendLayout();
            this.WindowState = FormWindowState.Normal;
            this.WindowState = FormWindowState.Maximized;

            this.CommandPreviewTextBox.Location = new Point(53, 3);
            this.CommandPreviewTextBox.Size = new Size(199, 23);

            this.OKButton.Location = new Point(258, 3);
            this.OKButton.Size = new Size(57, 43);
            this.DeleteCommandButton.Location = new Point(258, 156);
            this.DeleteCommandButton.Size = new Size(57, 25);
            this.NewCommandButton.Location = new Point(258, 125);
            this.NewCommandButton.Size = new Size(57, 25);
            this.CommandListBox.Location = new Point(116, 35);
            this.CommandListBox.Size = new Size(136, 146);
            this.CategoryListBox.Location = new Point(3, 35);
            this.CategoryListBox.Size = new Size(107, 146);
            this.CancelButton.Location = new Point(258, 52);
            this.CancelButton.Size = new Size(57, 25);
            this.CommandTypeLabel.Location = new Point(3, 4);
            this.CommandTypeLabel.Size = new Size(44, 23);
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.ClientSize = new Size(318, 187);
            this.ResumeLayout();
            this.Invalidate();
        }

        /// <summary>
        /// Tall layout: the four buttons form one row at y=233, the lists grow to 194 pixels high,
        /// and the client area becomes 238x269.
        /// </summary>
        private void orientation_detector_OrientationChangedToVertical(Object sender, ScreenOrientation previous_orientation, ScreenOrientation current_orientation)
        {
            // update UI after orientation changed
            this.SuspendLayout();
            this.WindowState = FormWindowState.Normal;
            this.WindowState = FormWindowState.Maximized;

            CommandPreviewTextBox.Location = new Point(53, 3);
            CommandPreviewTextBox.Size = new Size(182, 23);

            OKButton.Location = new Point(178, 233);
            OKButton.Size = new Size(57, 31);
            DeleteCommandButton.Location = new Point(3, 233);
            DeleteCommandButton.Size = new Size(57, 31);
            NewCommandButton.Location = new Point(66, 233);
            NewCommandButton.Size = new Size(43, 31);
            CommandListBox.Location = new Point(99, 32);
            CommandListBox.Size = new Size(136, 194);
            CategoryListBox.Location = new Point(3, 32);
            CategoryListBox.Size = new Size(90, 194);
            CancelButton.Location = new Point(115, 233);
            CancelButton.Size = new Size(57, 31);
            CommandTypeLabel.Location = new Point(3, 4);
            CommandTypeLabel.Size = new Size(44, 23);
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.ClientSize = new Size(238, 269);
            this.ResumeLayout();
            this.Invalidate();
        }

        private void OKButton_Click(object sender, System.EventArgs e)
        {
            // Treats a command with no data as no selection, so a command with Data.Length 0 makes
            // ShowInputDialog return null.
            if ((_command != null) && (_command.Data.Length < 1))
            {
                _command = null;
            }
            this.Close();
        }

        private void CancelButton_Click(object sender, System.EventArgs e)
        {
            // Clearing the field directly, not through the property, skips the label and preview
            // update because the form is closing anyway.
            _command = null;
            this.Close();
        }

        private void CommandSelectionDialog_Closed(object sender, System.EventArgs e)
        {
        }

        private void CommandSelectionDialog_Load(object sender, System.EventArgs e)
        {
            SetupLists();
        }

        /// <summary>
        /// Key of the category selected last. New offers it as the default category and Delete
        /// removes from it.
        /// </summary>
        public string Category;
        private void CategoryListBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (CategoryListBox.SelectedItem == null) return;
            // The items are KeyValuePair entries because the list is bound to a BindingSource over
            // PredefinedCommands, so the cast depends on that binding.
            Category = ((KeyValuePair<string, List<SerialCommand>>)CategoryListBox.SelectedItem).Key;
            UpdateCommandList(Category);
        }

        private void CommandListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // CommandListBox has no ValueMember, so SelectedValue is the SerialCommand item
            // itself. With no selection it is null, which clears the preview.
            this.Command = (SerialCommand)CommandListBox.SelectedValue;
        }

        public void SetCommandText(String text)
        {
            CommandPreviewTextBox.Text = text;
        }

        public void ClearCommandText()
        {
            CommandPreviewTextBox.Text = "";
        }

        /// <summary>
        /// Asks first for the command (ASCII by default), then for its category and name, prefilled
        /// with the current Category. A null from either dialog aborts with nothing stored. On
        /// success it rebinds the categories and selects the new command by name.
        /// </summary>
        private void NewCommandButton_Click(object sender, EventArgs e)
        {
            SerialCommand sc = BinaryCommandDialog.ShowInputDialog(null, SerialCommand.SerialCommandType.ASCII);
            if (sc == null) return;
            string category_name = CommandCategoryAndName.ShowCategoryAndNameDialog(sc, this.Category);
            if (category_name == null) return;
            SerialCommand.AddPredefinedCommand(category_name, sc);
            UpdateCategoryList(category_name);
            UpdateCommandList(category_name,sc.Name);
        }

        private void DeleteCommandButton_Click(object sender, EventArgs e)
        {
            // Returns when nothing is selected. Otherwise it removes the command from the current
            // category and rebinds the category list, which also reloads the command list.
            if (this.Command == null) return;
            SerialCommand.RemovePredefinedCommand(this.Category, this.Command);
            UpdateCategoryList(this.Category);
        }

        private void SetupLists()
        {
            // An absent or empty store disables both lists and unbinds them, so no stale entries
            // remain selectable.
            if ((SerialCommand.PredefinedCommands != null) &&
                (SerialCommand.PredefinedCommands.Count > 0))
            {
                // Display and value members are set before DataSource, so the first binding
                // already shows the keys.
                CategoryListBox.DisplayMember = "Key";
                CategoryListBox.ValueMember = "Key";
                CategoryListBox.DataSource = new BindingSource(SerialCommand.PredefinedCommands, null);
                CategoryListBox.Enabled = true;
                CommandListBox.Enabled = true;
            }
            else
            {
                CategoryListBox.DisplayMember = "";
                CategoryListBox.ValueMember = "";
                CategoryListBox.DataSource = null;
                CategoryListBox.Enabled = false;
                CategoryListBox.Refresh();

                CommandListBox.DataSource = null;
                CommandListBox.DisplayMember = "";
                CommandListBox.Enabled = false;
                CommandListBox.Refresh();
                return;
            }
            // Loads the commands of whichever key the enumeration yields first. The break stops
            // after one.
            foreach (string first_cat in SerialCommand.PredefinedCommands.Keys)
            {
                UpdateCommandList(first_cat);
                break;
            }
        }

        private void UpdateCategoryList(string category_name)
        {
            // A null or empty name falls back to the first key in the store.
            if ((category_name == null)||(category_name.Length<1))
            {
                foreach (string first_cat in SerialCommand.PredefinedCommands.Keys)
                {
                    category_name = first_cat;
                    break;
                }
            }
            if ((SerialCommand.PredefinedCommands != null) &&
                SerialCommand.PredefinedCommands.ContainsKey(category_name))
            {
                // Clearing DataSource first forces the list to rebuild from the current store
                // contents rather than keep its old items.
                CategoryListBox.DataSource = null;
                CategoryListBox.DisplayMember = "Key";
                CategoryListBox.ValueMember = "Key";
                CategoryListBox.DataSource = new BindingSource(SerialCommand.PredefinedCommands, null);
                // Selection works through value equality of KeyValuePair: the same key string
                // together with the same List reference matches the bound entry.
                CategoryListBox.SelectedItem =
                    new KeyValuePair<string, List<SerialCommand>>(category_name,
                                                                  SerialCommand.PredefinedCommands[category_name]);
            }
            CategoryListBox.Refresh();
            UpdateCommandList(category_name);
            CategoryListBox.Refresh();
        }

        /// <summary>
        /// Rebinds the command list to the given category and, when selected_command is given,
        /// selects the first command whose Name equals it. An unknown category empties the list,
        /// and a null or empty name changes nothing.
        /// </summary>
        private void UpdateCommandList(string category_name, string selected_command)
        {
            if ((category_name == null) || (category_name.Length < 1)) return;
            if ((SerialCommand.PredefinedCommands != null) &&
                (SerialCommand.PredefinedCommands.Count>0))
            {
                // Both list boxes are locked in the order category, then command. Any other code
                // that takes both locks must use the same order.
                lock (CategoryListBox)
                {
                    lock (CommandListBox)
                    {
                        if (SerialCommand.PredefinedCommands.ContainsKey(category_name))
                        {
                            List<SerialCommand> commands = SerialCommand.PredefinedCommands[category_name];
                            CommandListBox.DataSource = null;
                            CommandListBox.DataSource = new BindingSource(commands, null);
                            CommandListBox.DisplayMember = "Name";
                            if (selected_command != null)
                            {
                                // Find returns null when no name matches, which leaves no command
                                // selected.
                                CommandListBox.SelectedItem = commands.Find(
                                                             delegate(SerialCommand cmd)
                                                             {
                                                                 if (cmd.Name == selected_command) return true;
                                                                 return false;
                                                             });
                            }
                        }
                        else
                        {
                            CommandListBox.DataSource = null;
                            CommandListBox.DisplayMember = "";
                        }
                    }
                }
            }
            CommandListBox.Refresh();
        }
        /// <summary>
        /// Rebinds without preselecting a command.
        /// </summary>
        private void UpdateCommandList(string category_name)
        {
            UpdateCommandList(category_name, null);
        }
    }
}
