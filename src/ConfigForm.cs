/*
 * Edits the settings held in a shared Config object. When the dialog becomes visible,
 * ConfigForm_VisibleChanged copies the Config values into the controls. OK copies the controls
 * back into that same object, sets Canary and calls Save. Cancel only closes the dialog, and any
 * edits left in the controls are overwritten the next time it is shown. Each combo box lists its
 * enum's names, and its SelectedIndex is cast straight to that enum in both directions.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PasteOff {
	/// <summary>
	/// Edits every setting of the Config; OK writes them back, marks setup as done and saves the
	/// config file, Cancel leaves the Config as it was.
	/// </summary>
	public class ConfigForm : Form {

		/// <summary>
		/// This is the caller's instance, not a copy, so values written on OK are seen by the
		/// caller without reloading the file.
		/// </summary>
		Config config;

		Label targetFolderLabel;
		TextBox targetFolderBox;
		Label imageFormatLabel;
		ComboBox imageFormatBox;
		Label overwriteLabel;
		ComboBox overwriteBox;
		CheckBox runAppBox;
		TextBox appToRunBox;
		Label clipOutputLabel;
		ComboBox clipOutputBox;
		Label clipCustomTextLabel;
		TextBox clipCustomTextBox;
		Button okButton;
		Button cancelButton;

		public ConfigForm(Config config)
		{
			this.config = config;
			InitializeComponent ();
		}

		void InitializeComponent()
		{
			this.targetFolderLabel = new Label();
			this.targetFolderBox = new TextBox();
			this.imageFormatLabel = new Label();
			this.imageFormatBox = new ComboBox();
			this.overwriteLabel = new Label();
			this.overwriteBox = new ComboBox();
			this.runAppBox = new CheckBox();
			this.appToRunBox = new TextBox();
			this.clipOutputLabel = new Label();
			this.clipOutputBox = new ComboBox();
			this.clipCustomTextLabel = new Label();
			this.clipCustomTextBox = new TextBox();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			// 
			// targetFolderLabel
			// 
			this.targetFolderLabel.Location = new Point(12, 15);
			this.targetFolderLabel.Name = "targetFolderLabel";
			this.targetFolderLabel.Size = new Size(150, 20);
			this.targetFolderLabel.Text = "Save pictures in:";
			// 
			// targetFolderBox
			// 
			this.targetFolderBox.Location = new Point(168, 12);
			this.targetFolderBox.Name = "targetFolderBox";
			this.targetFolderBox.Size = new Size(260, 20);
			// 
			// imageFormatLabel
			// 
			this.imageFormatLabel.Location = new Point(12, 41);
			this.imageFormatLabel.Name = "imageFormatLabel";
			this.imageFormatLabel.Size = new Size(150, 20);
			this.imageFormatLabel.Text = "Image format:";
			// 
			// imageFormatBox
			// 
			this.imageFormatBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.imageFormatBox.Items.AddRange(Enum.GetNames(typeof(Settings.ImageFormats)));
			this.imageFormatBox.Location = new Point(168, 38);
			this.imageFormatBox.Name = "imageFormatBox";
			this.imageFormatBox.Size = new Size(120, 21);
			// 
			// overwriteLabel
			// 
			this.overwriteLabel.Location = new Point(12, 67);
			this.overwriteLabel.Name = "overwriteLabel";
			this.overwriteLabel.Size = new Size(150, 20);
			this.overwriteLabel.Text = "When the file exists:";
			// 
			// overwriteBox
			// 
			this.overwriteBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.overwriteBox.Items.AddRange(Enum.GetNames(typeof(Settings.OverwriteActions)));
			this.overwriteBox.Location = new Point(168, 64);
			this.overwriteBox.Name = "overwriteBox";
			this.overwriteBox.Size = new Size(120, 21);
			// 
			// runAppBox
			// 
			this.runAppBox.Location = new Point(12, 91);
			this.runAppBox.Name = "runAppBox";
			this.runAppBox.Size = new Size(150, 20);
			this.runAppBox.Text = "Run on each file:";
			// 
			// appToRunBox
			// 
			this.appToRunBox.Location = new Point(168, 90);
			this.appToRunBox.Name = "appToRunBox";
			this.appToRunBox.Size = new Size(260, 20);
			// 
			// clipOutputLabel
			// 
			this.clipOutputLabel.Location = new Point(12, 119);
			this.clipOutputLabel.Name = "clipOutputLabel";
			this.clipOutputLabel.Size = new Size(150, 20);
			this.clipOutputLabel.Text = "Clipboard after saving:";
			// 
			// clipOutputBox
			// 
			this.clipOutputBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.clipOutputBox.Items.AddRange(Enum.GetNames(typeof(Settings.ClipOutput)));
			this.clipOutputBox.Location = new Point(168, 116);
			this.clipOutputBox.Name = "clipOutputBox";
			this.clipOutputBox.Size = new Size(120, 21);
			// 
			// clipCustomTextLabel
			// 
			this.clipCustomTextLabel.Location = new Point(12, 145);
			this.clipCustomTextLabel.Name = "clipCustomTextLabel";
			this.clipCustomTextLabel.Size = new Size(150, 20);
			this.clipCustomTextLabel.Text = "Custom text (%s = file):";
			// 
			// clipCustomTextBox
			// 
			this.clipCustomTextBox.Location = new Point(168, 142);
			this.clipCustomTextBox.Name = "clipCustomTextBox";
			this.clipCustomTextBox.Size = new Size(260, 20);
			// 
			// okButton
			// 
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new Point(272, 176);
			this.okButton.Name = "okButton";
			this.okButton.Size = new Size(75, 23);
			this.okButton.Text = "OK";
			this.okButton.Click += okButton_Click;
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(353, 176);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new Size(75, 23);
			this.cancelButton.Text = "Cancel";
			// 
			// ConfigForm
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(440, 211);
			this.Controls.Add(this.targetFolderLabel);
			this.Controls.Add(this.targetFolderBox);
			this.Controls.Add(this.imageFormatLabel);
			this.Controls.Add(this.imageFormatBox);
			this.Controls.Add(this.overwriteLabel);
			this.Controls.Add(this.overwriteBox);
			this.Controls.Add(this.runAppBox);
			this.Controls.Add(this.appToRunBox);
			this.Controls.Add(this.clipOutputLabel);
			this.Controls.Add(this.clipOutputBox);
			this.Controls.Add(this.clipCustomTextLabel);
			this.Controls.Add(this.clipCustomTextBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConfigForm";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Configuration";
			this.VisibleChanged += ConfigForm_VisibleChanged;
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Shows the current values each time the dialog opens, since the tray's Run Command item
		/// changes RunApp in between.
		/// </summary>
		void ConfigForm_VisibleChanged(object sender, EventArgs e)
		{
			if (! Visible)
				return;

			targetFolderBox.Text = config.UserTargetFolder;
			// The index equals the enum value only while the enum's values run 0, 1, 2… in order,
			// because Enum.GetNames lists names by value.
			imageFormatBox.SelectedIndex = (int) config.ImageFormat;
			overwriteBox.SelectedIndex = (int) config.OverwriteAction;
			runAppBox.Checked = config.RunApp;
			appToRunBox.Text = config.AppToRun;
			clipOutputBox.SelectedIndex = (int) config.ClipOutputType;
			clipCustomTextBox.Text = config.ClipCustomText;
		}

		/// <summary>
		/// Only OK writes back. Cancel has no handler, so it leaves both the Config and the file
		/// untouched.
		/// </summary>
		void okButton_Click(object sender, EventArgs e)
		{
			config.UserTargetFolder = targetFolderBox.Text;
			config.ImageFormat = (Settings.ImageFormats) imageFormatBox.SelectedIndex;
			config.OverwriteAction = (Settings.OverwriteActions) overwriteBox.SelectedIndex;
			config.RunApp = runAppBox.Checked;
			config.AppToRun = appToRunBox.Text;
			config.ClipOutputType = (Settings.ClipOutput) clipOutputBox.SelectedIndex;
			config.ClipCustomText = clipCustomTextBox.Text;

			// Any value marks that setup has been done, so the dialog no longer opens at start.
			config.Canary = "configured";
			// The tests read this file back through a fresh Config and Load to check every
			// setting.
			config.Save();
		}
	}
}
