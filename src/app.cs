/*
 * Runs as a tray icon that takes a picture from the clipboard and writes it to a folder set in
 * Config. The constructor builds the context menu, loads the two tray icons from resources, loads
 * Config and opens the configuration dialog when no canary value is stored. Preview (double-click
 * or menu) and Save Directly both clear theImage, refill it from the clipboard through
 * GetCurrentClipboardImage, then call SaveAndSetClipText. That method builds a file name, saves
 * through SaveBitmap and puts a path or custom text on the clipboard. theImage and config are
 * shared state, so the clipboard must be read before saving.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Resources;

namespace PasteOff {
	public class App {

		/// <summary>
		/// Tray icons that show whether the clipboard held a bitmap when it was last checked by
		/// icon_Click or GetCurrentClipboardImage.
		/// </summary>
		Icon WithImage;
		Icon NoImage;
	    NotifyIcon icon = new NotifyIcon();
		ConfigForm configForm;
		/// <summary>
		/// Created once and reused: its panel shows the image and its TitleBox supplies the title
		/// when the dialog returns OK.
		/// </summary>
		PreviewForm previewForm = new PreviewForm ();

		ContextMenu cm = new ContextMenu();
		MenuItem menuExit = new MenuItem();
		MenuItem menuSaveDirect = new MenuItem();
		MenuItem menuPreview = new MenuItem();
		MenuItem menuConfig = new MenuItem();
		MenuItem menuSep = new MenuItem("-");
		MenuItem menuSepb = new MenuItem("-");
		MenuItem menuRunCommand = new MenuItem();

		public App()
		{
			GetItAllReady ();
		}

		/// <summary>
		/// Config must be loaded before ConfigForm is built, because the form receives it and the
		/// first-run check reads it.
		/// </summary>
		void GetItAllReady()
		{
			
			SetupContextMenu();

			ResourceManager resMan = new ResourceManager(typeof(App));
			WithImage = (Icon) resMan.GetObject("WithImage");
			NoImage = (Icon) resMan.GetObject("NoImage");
			
			icon.Icon = NoImage;
			icon.Visible = true;
			icon.DoubleClick += icon_DoubleClick;
			icon.ContextMenu = cm;
			
			config = new Config("PasteOff");
			config.Load();

			configForm = new ConfigForm (config);

			icon.Click += icon_Click;

			// Load leaves Canary null when no settings file could be read, so a missing or
			// unreadable file opens the configuration dialog.
			if (config.Canary == null) {
				// First Run
				menuConfig_Click (null, null);
			}
		}

		void SetupContextMenu()
		{
			// AddRange sets the menu order, and the Index values below repeat that same order, 0
			// to 6.
			cm.MenuItems.AddRange(new MenuItem[] { menuPreview, menuSaveDirect, menuSep, menuRunCommand, menuSepb, menuConfig, menuExit});

			menuPreview.Index = 0;
			menuPreview.Text = "Show Preview";
			menuPreview.Click += menuPreview_Click;

			menuSaveDirect.Index = 1;
			menuSaveDirect.Text = "Save Directly";
			menuSaveDirect.Click += menuSaveDirect_Click;

			menuSep.Index = 2;

			menuRunCommand.Index = 3;
			menuRunCommand.Text = "Run Command";
			menuRunCommand.Click += menuRunCommand_Click;

			menuSepb.Index = 4;

			menuConfig.Index = 5;
			menuConfig.Text = "Configuration";
			menuConfig.Click += menuConfig_Click;

			menuExit.Index = 6;
			menuExit.Text = "Exit";
			menuExit.Click += menuExit_Click;

			// Each time the menu opens, the Run Command checkmark is set again from config.RunApp.
			cm.Popup += cm_Popup;
		}

		[STAThread]
		public static void Main(string[] args)
		{
			new App ();
			// With no main form, the message loop runs until menuExit_Click calls
			// Application.Exit.
			Application.Run();
		}

		void menuConfig_Click(object sender, EventArgs e)
		{
			// ShowDialog throws on a form that is already visible, so a second request while the
			// dialog is open does nothing.
			if (! configForm.Visible)
				configForm.ShowDialog();
		}

		void menuExit_Click(object sender, EventArgs e)
		{
			// Hiding the icon first takes it out of the tray before the process ends.
			icon.Visible = false;
			Application.Exit();
		}

		void menuPreview_Click(object sender, EventArgs e)
		{
			icon_DoubleClick (sender, e);
		}

		/// <summary>
		/// GetTempFileName creates an empty, uniquely named .tmp file. Only its name is kept,
		/// without ".tmp" (abc.tmp gives abc), and the file is deleted.
		/// </summary>
		string GetRandomFileName()
		{
			string realTempFileName = System.IO.Path.GetTempFileName();
			System.IO.FileInfo info = new System.IO.FileInfo(realTempFileName);
			String name = info.Name;
			name = name.Replace(".tmp", "");
			System.IO.File.Delete(realTempFileName);
			return name;
		}

		void SetClipboardText(string text)
		{
			// Null or empty text is skipped, so the clipboard keeps what it held.
			if (text == null || text == "")
				return;
			Clipboard.SetDataObject(text);
		}
		Image theImage;
		Config config;

		void icon_DoubleClick(object sender, EventArgs e)
		{
			// Cleared first, as in Save Directly, so an earlier picture is not previewed again.
			theImage = null;

			GetCurrentClipboardImage ();
			if (theImage == null) {
				return;
			}

			previewForm.panel1.BackgroundImage = theImage;

			// If the preview is already open, only its picture is swapped, and this call saves
			// nothing.
			if (previewForm.Visible == false) {
				DialogResult res = previewForm.ShowDialog ();
				if (res == DialogResult.OK) {
					SaveAndSetClipText (previewForm.TitleBox.Text);
				}
			}
		}

		void SaveAndSetClipText (string title)
		{
			string fileTitle = FudgeFileName (title); // strip out bad chars and add file extension
			string fileSaved = SaveBitmap (fileTitle); // save the bitmap with the chosen file extension
			// An empty result means nothing was written, and fileTitle keeps the cleaned name.
			if (fileSaved != "")
				fileTitle = System.IO.Path.GetFileName (fileSaved); // Renumber may have changed the name

			switch (config.ClipOutputType) {
				case Settings.ClipOutput.None:
					break;
				case Settings.ClipOutput.LocalFilename:
					// Puts the full path on the clipboard; after a failed save the path is empty
					// and the clipboard is left unchanged.
					SetClipboardText (fileSaved);
					break;
				case Settings.ClipOutput.CustomText:
					if (fileSaved == "")
						break; // nothing was written, so there is no file to name
					// Both %S and %s become the bare file name without the folder: "see %s" with
					// shot_1.png gives "see shot_1.png".
					string newClipText = config.ClipCustomText.Replace("%S", "%s");
					newClipText = newClipText.Replace("%s", fileTitle);
					SetClipboardText(newClipText);
					break;
			}
		}

		string SaveBitmap(string title)
		{
			if (theImage == null)
				return "";

			string filename;

			// The folder comes from config as entered; Path.Combine joins it with the platform's
			// separator, so the overwrite check and the save look at the same file.
			filename = System.IO.Path.Combine(config.UserTargetFolder, title);

			// Any exception from the prompt, the renumbering or the save ends as an empty name,
			// which callers treat as not saved.
			try
			{
				filename = ProcessUserFileSavePreferences(filename); // returns an empty name if the existing file should not be overwritten.
				if (filename != "")
					theImage.Save(filename, Config.SystemImageFormat(config.ImageFormat));
			} catch (Exception ) {
				filename = "";
			}

			if (filename == null || filename == "") {
				return filename;
			}

			// Runs only after a successful save, so the command always gets a file that exists.
			RunUserApplication(filename); // if desired, run a program on given bitmap
			return filename;
		}

		/// <summary>
		/// An empty title gets a random name. "my shot: v2?" becomes "my_shot:_v2?", then
		/// "my_shot:_v2", then "my_shot-_v2", and with PNG "my_shot-_v2.png".
		/// </summary>
		string FudgeFileName(string input)
		{
			if (input == null || input == "")
				input = GetRandomFileName();

			// clean out some dangerous characters
			input = input.Replace(" ", "_");
			input = input.Replace("?", "");
			input = input.Replace("/", "-");
			input = input.Replace("\\", "-");
			input = input.Replace("|","-");
			input = input.Replace("*", "-");
			input = input.Replace("\"", "_");
			input = input.Replace(":", "-");
			input = input.Replace(";", "-");

			input = AddTitleExtension (input);
			return input;
		}

		/// <summary>
		/// theImage changes only when a bitmap is present, so callers clear it first. The text
		/// check runs second, so a clipboard holding both ends with NoImage.
		/// </summary>
		void GetCurrentClipboardImage()
		{
			IDataObject iData = Clipboard.GetDataObject();
			iData.GetDataPresent(DataFormats.Dib);

			if (iData.GetDataPresent(DataFormats.Bitmap) == true) {
				icon.Icon = WithImage;

				GetBitmapFromClipboard(iData);
			}

			if (iData.GetDataPresent(DataFormats.Text) == true) {
				icon.Icon = NoImage;
			}
		}

		void GetBitmapFromClipboard(IDataObject data)
		{
			// The second argument true lets the clipboard convert other image formats to Bitmap.
			theImage = (Bitmap)data.GetData(DataFormats.Bitmap, true);
		}

		void menuSaveDirect_Click(object sender, EventArgs e)
		{
			theImage = null;

			GetCurrentClipboardImage ();
			if (theImage != null)
				SaveAndSetClipText("");
		}

		string AddTitleExtension(string title)
		{
			// The check ignores case: with PNG, "Shot.PNG" stays as it is, but "shot.jpg" becomes
			// "shot.jpg.png".
			string ext = "." + Config.ImageFormatFilenameExt(config.ImageFormat).ToLower();
			if (! title.ToLower().EndsWith(ext))
				title = title + ext;
			return title;
		}

		void RunUserApplication(string sourcefile)
		{
			// RunApp must be on and AppToRun must not be empty before anything runs.
			if (! config.RunApp)
				return;

			if (config.AppToRun == null || config.AppToRun == "")
				return;

			try
			{
				// Quoting keeps a path with spaces as one argument. If the program fails to start,
				// the error is swallowed.
				System.Diagnostics.Process.Start(config.AppToRun, "\"" + sourcefile + "\"");
			} catch (Exception ) {

			}

		}

		string ProcessUserFileSavePreferences(string filename)
		{
			// if the file exists, take the appropriate action this time.
			if (System.IO.File.Exists(filename))
			{
				switch (config.OverwriteAction)
				{
					// Answering No returns an empty name, so SaveBitmap writes nothing.
					case Settings.OverwriteActions.Prompt:
						DialogResult res = MessageBox.Show("Target File Exists. Overwrite it?", "You Wanted To Know About This", MessageBoxButtons.YesNo);
						if (res == DialogResult.Yes)
							return filename;
						return "";
				    case Settings.OverwriteActions.Renumber:
						// Keeps the existing file: shot.png becomes shot_1.png, shot_2.png, ...
						string ext = System.IO.Path.GetExtension(filename);
						string stem = filename.Substring(0, filename.Length - ext.Length);
						int number = 1;
						while (System.IO.File.Exists(stem + "_" + number + ext))
							number++;
						return stem + "_" + number + ext;
					case Settings.OverwriteActions.Overwrite:
					// Overwrite, and any value outside the three members, keep the name and
					// replace the existing file.
					default:
						return filename;
				}
			}
			else {
				return filename;
			}
		}

		/// <summary>
		/// A single click only refreshes the icon; it does not read the image.
		/// </summary>
		void icon_Click(object sender, EventArgs e)
		{
			IDataObject iData = Clipboard.GetDataObject();
			if (iData.GetDataPresent(DataFormats.Bitmap) == true)
				icon.Icon = WithImage;
			else
				icon.Icon = NoImage;
		}

		/// <summary>
		/// Changes the checkmark and config.RunApp together. The change is kept in memory, because
		/// Save is not called here.
		/// </summary>
		void menuRunCommand_Click(object sender, EventArgs e)
		{
			if (menuRunCommand.Checked) {
				menuRunCommand.Checked = false;
				config.RunApp = false;
			} else {
				menuRunCommand.Checked = true;
				config.RunApp = true;
			}
		}

		void cm_Popup(object sender, EventArgs e)
		{
			if (config.RunApp)
				menuRunCommand.Checked = true;
			else
				menuRunCommand.Checked = false;
		}

	}
}
