/*
 * Builds a resizable preview dialog. The panel zooms its background image as it stretches with the
 * window, while the title box and buttons stay pinned to the bottom.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PasteOff {
	/// <summary>
	/// Shows the clipboard picture scaled to fit and asks for the title to save it under; App
	/// hands the picture in through panel1 and reads TitleBox after OK.
	/// </summary>
	public class PreviewForm : Form {

		public Panel panel1;
		public TextBox TitleBox;
		Label titleLabel;
		Button okButton;
		Button cancelButton;

		public PreviewForm()
		{
			InitializeComponent ();
		}

		void InitializeComponent()
		{
			this.panel1 = new Panel();
			this.titleLabel = new Label();
			this.TitleBox = new TextBox();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.panel1.BackgroundImageLayout = ImageLayout.Zoom;
			this.panel1.Location = new Point(12, 12);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(456, 300);
			// 
			// titleLabel
			// 
			this.titleLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.titleLabel.Location = new Point(12, 327);
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.Size = new Size(40, 20);
			this.titleLabel.Text = "Title:";
			// 
			// TitleBox
			// 
			this.TitleBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.TitleBox.Location = new Point(56, 324);
			this.TitleBox.Name = "TitleBox";
			this.TitleBox.Size = new Size(250, 20);
			// 
			// okButton
			// 
			this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new Point(312, 322);
			this.okButton.Name = "okButton";
			this.okButton.Size = new Size(75, 23);
			this.okButton.Text = "Save";
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(393, 322);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new Size(75, 23);
			this.cancelButton.Text = "Cancel";
			// 
			// PreviewForm
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(480, 357);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.titleLabel);
			this.Controls.Add(this.TitleBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Name = "PreviewForm";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Preview";
			this.ResumeLayout(false);
		}
	}
}
