/*
 * Drives saving without the real tray. Tray.Start saves a configured Config, builds App and plants
 * an 8×8 bitmap in theImage. Each test then calls SaveAndSetClipText or a menu handler by
 * reflection. The checks look at the Pictures folder, the first two bytes of the saved file, the
 * clipboard text, or what the run command wrote.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace PasteOff.Tests {
	public class SaveTests {

		/// <summary>
		/// Two bytes are enough to tell the formats apart: PNG files start 0x89 0x50 and JPEG files
		/// start 0xFF 0xD8.
		/// </summary>
		static byte[] Head(string file)
		{
			byte[] head = new byte[2];
			using (FileStream fs = File.OpenRead(file))
				fs.Read(head, 0, 2);
			return head;
		}

		/// <summary>
		/// The title "a b:c?" must become "a_b-c": the space turns into an underscore, the colon
		/// into a hyphen, and the question mark is dropped.
		/// </summary>
		[Theory]
		[InlineData(Settings.ImageFormats.PNG, "a_b-c.png", 0x89, 0x50)]
		[InlineData(Settings.ImageFormats.JPG, "a_b-c.jpg", 0xFF, 0xD8)]
		public void ShowPreviewSaveUsesTheTitleInTheChosenFormat(Settings.ImageFormats format, string name, int first, int second)
		{
			using (Tray tray = new Tray()) {
				App app = tray.Start(config => config.ImageFormat = format);
				// What the preview's Save does with its title box.
				Tray.Call(app, "SaveAndSetClipText", "a b:c?");

				// A one-element array also proves no other file was created.
				Assert.Equal(new[] { Path.Combine(tray.Pictures, name) }, Directory.GetFiles(tray.Pictures));
				Assert.Equal(new[] { (byte) first, (byte) second }, Head(Path.Combine(tray.Pictures, name)));
			}
		}

		[Fact]
		public void ShowPreviewOffersNoEarlierPictureWhenTheClipboardHoldsNone()
		{
			using (Tray tray = new Tray()) {
				App app = tray.Start();
				bool opened = false;
				// If a dialog did open, pressing Save would write a file, which the empty-folder
				// check would catch.
				using (Tray.OnDialog(form => { opened = true; form.AcceptButton.PerformClick(); }))
					Tray.Call(app, "menuPreview_Click", null, null);

				// Start planted a picture in theImage, but the clipboard holds only text, so the
				// preview must not fall back to the earlier picture.
				Assert.False(opened);
				Assert.Empty(Directory.GetFiles(tray.Pictures));
			}
		}

		[Fact]
		public void SaveDirectlyUsesARandomNameWithTheFormatsExtension()
		{
			using (Tray tray = new Tray()) {
				App app = tray.Start();
				// An empty title makes the save pick a random non-empty name, with the extension
				// taken from the format (PNG from SaveConfig).
				Tray.Call(app, "SaveAndSetClipText", "");

				string saved = Assert.Single(Directory.GetFiles(tray.Pictures));
				Assert.Equal(".png", Path.GetExtension(saved));
				Assert.NotEqual("", Path.GetFileNameWithoutExtension(saved));
			}
		}

		/// <summary>
		/// None leaves Start's "before" text in place. LocalFilename gives the full path, once {0}
		/// is filled in. CustomText "%S / %s" turns both codes into the bare file name "shot.png".
		/// </summary>
		[Theory]
		[InlineData(Settings.ClipOutput.None, "before")]
		[InlineData(Settings.ClipOutput.LocalFilename, "{0}")]
		[InlineData(Settings.ClipOutput.CustomText, "shot.png / shot.png")]
		public void ClipboardGetsTheChosenTextAfterASave(Settings.ClipOutput output, string expected)
		{
			using (Tray tray = new Tray()) {
				App app = tray.Start(config => { config.ClipOutputType = output; config.ClipCustomText = "%S / %s"; });
				Tray.Call(app, "SaveAndSetClipText", "shot");

				Assert.Equal(string.Format(expected, Path.Combine(tray.Pictures, "shot.png")), Clipboard.GetText());
			}
		}

		[Fact]
		public void OverwriteReplacesTheExistingFile()
		{
			using (Tray tray = new Tray()) {
				App app = tray.Start(config => config.OverwriteAction = Settings.OverwriteActions.Overwrite);
				// A text file with the PNG name checks that Overwrite replaces content rather than
				// picking a new name.
				File.WriteAllText(Path.Combine(tray.Pictures, "shot.png"), "old");
				Tray.Call(app, "SaveAndSetClipText", "shot");

				Assert.Equal(new byte[] { 0x89, 0x50 }, Head(Path.Combine(tray.Pictures, "shot.png")));
			}
		}

		[Fact]
		public void RenumberKeepsTheExistingFileAndNamesTheNewOneInTheClipboardText()
		{
			using (Tray tray = new Tray()) {
				App app = tray.Start(config => {
					config.OverwriteAction = Settings.OverwriteActions.Renumber;
					config.ClipOutputType = Settings.ClipOutput.CustomText;
					config.ClipCustomText = "%s";
				});
				File.WriteAllText(Path.Combine(tray.Pictures, "shot.png"), "old");
				// With shot.png taken, the first save becomes shot_1.png and the second
				// shot_2.png. The clipboard's %s then gives the bare name "shot_2.png".
				Tray.Call(app, "SaveAndSetClipText", "shot");
				Tray.Call(app, "SaveAndSetClipText", "shot");

				Assert.Equal("old", File.ReadAllText(Path.Combine(tray.Pictures, "shot.png")));
				Assert.True(File.Exists(Path.Combine(tray.Pictures, "shot_1.png")));
				Assert.True(File.Exists(Path.Combine(tray.Pictures, "shot_2.png")));
				Assert.Equal("shot_2.png", Clipboard.GetText());
			}
		}

		[Fact]
		public void RunCommandRunsTheProgramOnTheSavedFileOnlyWhileTheTrayItemIsChecked()
		{
			using (Tray tray = new Tray()) {
				string script = Path.Combine(tray.Folder, "run.sh");
				string output = Path.Combine(tray.Folder, "out.txt");
				File.WriteAllText(script, "#!/bin/sh\necho \"$1\" >> " + output + "\n");
				// The script must be executable to be run, which needs a Unix chmod.
				Process.Start("chmod", "+x " + script).WaitForExit();
				App app = tray.Start(config => config.AppToRun = script);
				MenuItem item = Tray.Get<MenuItem>(app, "menuRunCommand");

				// RunApp is still off here, so this save must not run the script.
				Tray.Call(app, "SaveAndSetClipText", "off");
				Tray.Call(app, "menuRunCommand_Click", null, null);
				Assert.True(item.Checked);
				Assert.True(Tray.Get<Config>(app, "config").RunApp);
				Tray.Call(app, "SaveAndSetClipText", "on");
				// Polls for up to 100 × 50 ms = 5 s. The further 200 ms lets any extra line land
				// before the file is read.
				for (int i = 0; i < 100 && ! File.Exists(output); i++)
					Thread.Sleep(50);
				Thread.Sleep(200);

				// A single line proves the "off" save ran nothing and that the script got the
				// saved file's full path.
				Assert.Equal(new[] { Path.Combine(tray.Pictures, "on.png") }, File.ReadAllLines(output));
				Tray.Call(app, "menuRunCommand_Click", null, null);
				Assert.False(item.Checked);
				Assert.False(Tray.Get<Config>(app, "config").RunApp);
			}
		}
	}
}
