/*
 * With a configured Config already saved, constructing App loads both tray icons and opens no
 * settings dialog. OnDialog would record one if it did.
 */
using System.Drawing;
using Xunit;

namespace PasteOff.Tests {
	public class StartTests {

		[Fact]
		public void StartWithSavedConfigLoadsIconsAndOpensNoDialog()
		{
			using (Tray tray = new Tray()) {
				tray.SaveConfig();
				bool opened = false;
				App app;
				using (Tray.OnDialog(form => { opened = true; form.Close(); }))
					app = new App();

				Assert.NotNull(Tray.Get<Icon>(app, "WithImage"));
				Assert.NotNull(Tray.Get<Icon>(app, "NoImage"));
				Assert.False(opened);
			}
		}
	}
}
