/*
 * Checks the settings dialog end to end. A first run with no saved config opens it from App's
 * constructor, and OK then persists every field. An open on an already configured App shows live
 * in-memory values, and Cancel writes nothing. Load falls back to defaults when the file is
 * missing or unreadable.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace PasteOff.Tests {
	public class ConfigTests {

		[Fact]
		public void FirstRunOpensConfigurationAndOkSavesEverySetting()
		{
			using (Tray tray = new Tray()) {
				Form dialog = null;
				// The timer must be running before new App(), since the dialog opens modally
				// inside the constructor and blocks until it closes.
				using (Tray.OnDialog(form => {
					dialog = form;
					form.Controls["targetFolderBox"].Text = tray.Pictures;
					((ComboBox) form.Controls["imageFormatBox"]).SelectedItem = "BMP";
					((ComboBox) form.Controls["overwriteBox"]).SelectedItem = "Renumber";
					((CheckBox) form.Controls["runAppBox"]).Checked = true;
					form.Controls["appToRunBox"].Text = "/bin/true";
					((ComboBox) form.Controls["clipOutputBox"]).SelectedItem = "CustomText";
					form.Controls["clipCustomTextBox"].Text = "see %s";
					// AcceptButton is okButton, so this runs okButton_Click, which copies every
					// field into the Config and saves it.
					form.AcceptButton.PerformClick();
				}))
					new App();

				Assert.IsType<ConfigForm>(dialog);
				// A separate instance loaded from disk proves Save wrote the file, not just the
				// in-memory object.
				Config saved = new Config("PasteOff");
				saved.Load();
				Assert.NotNull(saved.Canary);
				Assert.Equal(tray.Pictures, saved.UserTargetFolder);
				Assert.Equal(Settings.ImageFormats.BMP, saved.ImageFormat);
				Assert.Equal(Settings.OverwriteActions.Renumber, saved.OverwriteAction);
				Assert.True(saved.RunApp);
				Assert.Equal("/bin/true", saved.AppToRun);
				Assert.Equal(Settings.ClipOutput.CustomText, saved.ClipOutputType);
				Assert.Equal("see %s", saved.ClipCustomText);
			}
		}

		[Fact]
		public void ConfigurationShowsCurrentValuesAndCancelChangesNothing()
		{
			using (Tray tray = new Tray()) {
				// Saving with Canary set keeps App's constructor from opening the dialog.
				Config config = tray.SaveConfig();
				// The file is compared byte for byte at the end, so neither the Run Command toggle
				// nor Cancel may rewrite it.
				byte[] before = File.ReadAllBytes(Path.Combine(config.AppDataFolder, "config.bin"));
				App app = new App();
				Tray.Call(app, "menuRunCommand_Click", null, null);

				bool runAppShown = false;
				string folderShown = null;
				using (Tray.OnDialog(form => {
					runAppShown = ((CheckBox) form.Controls["runAppBox"]).Checked;
					folderShown = form.Controls["targetFolderBox"].Text;
					form.Controls["targetFolderBox"].Text = "elsewhere";
					form.CancelButton.PerformClick();
				}))
					Tray.Call(app, "menuConfig_Click", null, null);

				// Checked here shows the dialog reads the toggled in-memory value rather than the
				// file.
				Assert.True(runAppShown);
				Assert.Equal(tray.Pictures, folderShown);
				Assert.Equal(tray.Pictures, Tray.Get<Config>(app, "config").UserTargetFolder);
				Assert.Equal(before, File.ReadAllBytes(Path.Combine(config.AppDataFolder, "config.bin")));
			}
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void LoadWithoutAReadableFileGivesTheDefaults(bool corrupt)
		{
			using (Tray tray = new Tray()) {
				Config config = new Config("PasteOff");
				// Truncated markup must make Load fall back to defaults instead of throwing.
				if (corrupt)
					File.WriteAllText(Path.Combine(config.AppDataFolder, "config.bin"), "<Settings><canary>");
				config.Load();

				// A null Canary means the settings dialog would open again at the next start.
				Assert.Null(config.Canary);
				Assert.Equal(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures), config.UserTargetFolder);
			}
		}
	}
}
