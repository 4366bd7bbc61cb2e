/*
 * Names a serial command and picks its category in a modal form. ShowCategoryAndNameDialog hands
 * the form a command and a category hint, then blocks in ShowDialog. On Load, the category combo
 * is filled from the keys of SerialCommand.PredefinedCommands and the hint is placed in its text.
 * OK writes the typed name into the command and copies the combo text into Category, while Cancel
 * sets Category to null. The caller reads Category after Dispose, and both edit fields share the
 * handlers that switch the InputPanel on and off.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace DorsaBex.IMan
{
    /// <summary>
    /// Small top-most dialog that names a command and files it under an existing or newly typed
    /// category. The soft keyboard is shown only while an edit field has focus.
    /// </summary>
    public class CommandCategoryAndName : Form
    {
        /// <summary>
        /// Owns the InputPanel, since it is constructed with this container, so Dispose also
        /// releases the panel.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox CommandNameTextBox;
        private System.Windows.Forms.ComboBox CategorySelector;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button CancelButton;
        private Microsoft.WindowsCE.Forms.InputPanel InputPanel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.CommandNameTextBox = new System.Windows.Forms.TextBox();
            this.CategorySelector = new System.Windows.Forms.ComboBox();
            this.OKButton = new System.Windows.Forms.Button();
            this.CancelButton = new System.Windows.Forms.Button();
            this.InputPanel = new Microsoft.WindowsCE.Forms.InputPanel(this.components);

            this.SuspendLayout();
            this.label1.Location = new System.Drawing.Point(4, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 20);
            this.label1.Text = "Name:";
            this.label2.Location = new System.Drawing.Point(4, 53);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 20);
            this.label2.Text = "Category:";
            this.CommandNameTextBox.Location = new System.Drawing.Point(4, 27);
            this.CommandNameTextBox.Name = "CommandNameTextBox";
            this.CommandNameTextBox.Size = new System.Drawing.Size(150, 23);
            this.CommandNameTextBox.TabIndex = 2;
            this.CommandNameTextBox.GotFocus += new System.EventHandler(this.Edit_GotFocus);
            this.CommandNameTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Edit_KeyPress);
            this.CommandNameTextBox.LostFocus += new System.EventHandler(this.Edit_LostFocus);
            this.CategorySelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.CategorySelector.Location = new System.Drawing.Point(4, 77);
            this.CategorySelector.Name = "CategorySelector";
            this.CategorySelector.Size = new System.Drawing.Size(150, 23);
            this.CategorySelector.TabIndex = 3;
            this.CategorySelector.LostFocus += new System.EventHandler(this.Edit_LostFocus);
            this.CategorySelector.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Edit_KeyPress);
            this.CategorySelector.GotFocus += new System.EventHandler(this.Edit_GotFocus);
            this.OKButton.Location = new System.Drawing.Point(82, 106);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(72, 37);
            this.OKButton.TabIndex = 1;
            this.OKButton.Text = "OK";
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            this.CancelButton.Location = new System.Drawing.Point(4, 106);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(72, 37);
            this.CancelButton.TabIndex = 4;
            this.CancelButton.Text = "Cancel";
            this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new Size(161, 146);
            this.ControlBox = false;
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.CategorySelector);
            this.Controls.Add(this.CommandNameTextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Location = new System.Drawing.Point(70, 20);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CommandCategoryAndName";
            this.Text = "Command edit";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.CommandCategoryAndName_Load);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Snapshot of the category keys taken on Load. It does not follow later changes.
        /// </summary>
        List<string> _category_list = new List<string>();
        public CommandCategoryAndName()
        {
            InitializeComponent();
            Utils.CenterWindow(this);
        }
        /// <summary>
        /// Carries the hint in before Load and the result out. With ControlBox false, the buttons
        /// are the only close path shown, and they always overwrite it.
        /// </summary>
        public string Category;
        public SerialCommand Command;
        /// <summary>
        /// Returns null if command is null or Cancel was pressed. Otherwise returns the category
        /// text as typed, which may be empty or new. The name is written into command in place.
        /// </summary>
        public static string ShowCategoryAndNameDialog(SerialCommand command, string category_hint)
        {
            if (command == null) return null;
            CommandCategoryAndName ccd = new CommandCategoryAndName();
            ccd.Command = command;
            ccd.Category = category_hint;
            ccd.ShowDialog();
            // Dropped so the closed form holds no reference to the caller's command.
            ccd.Command = null;
            ccd.Dispose();
            // Category is a plain field, so reading it after Dispose still gives the value set by
            // OK or Cancel.
            return ccd.Category;
        }

        private void OKButton_Click(object sender, System.EventArgs e)
        {
            // This needs Command to be set. ShowCategoryAndNameDialog ensures this, but a form
            // created directly without Command would throw here.
            Command.Name = CommandNameTextBox.Text;
            // Text rather than SelectedItem, so a category typed into the DropDown box is
            // accepted.
            Category = CategorySelector.Text;
            this.Close();
        }

        private void CommandCategoryAndName_Load(object sender, System.EventArgs e)
        {
            // When PredefinedCommands is null, the combo stays empty and the hint is never shown,
            // so OK returns only what the user typed.
            if (SerialCommand.PredefinedCommands != null)
            {
                foreach (string s in SerialCommand.PredefinedCommands.Keys)
                {
                    _category_list.Add(s);
                }
                CategorySelector.DataSource = new BindingSource(_category_list, null);
                if (Category != null)
                {
                    // Set after binding, so the hint replaces the first list entry that binding
                    // shows.
                    CategorySelector.Text = Category;
                }
                CategorySelector.Refresh();
            }
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            // This null is how Cancel reaches the caller of ShowCategoryAndNameDialog.
            Category = null;
            this.Close();
        }
        private void Edit_GotFocus(object sender, System.EventArgs e)
        {
            InputPanel.Enabled = true;
        }

        private void Edit_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Carriage return or line feed hides the keyboard and moves focus to the next tab
            // stop, wrapping round.
            if ((e.KeyChar == 13) || (e.KeyChar == 10))
            {
                InputPanel.Enabled = false;
                this.SelectNextControl((Control)sender, true, true, false, true);
            }
        }

        private void Edit_LostFocus(object sender, System.EventArgs e)
        {
            // Moving between the two fields raises this field's LostFocus and then the other
            // field's GotFocus, so the keyboard comes back at once.
            InputPanel.Enabled = false;
        }
    }
}
