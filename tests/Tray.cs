using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PasteOff.Tests {
	/// <summary>
	/// Gives each test its own application-data folder (XDG_CONFIG_HOME on Mono) and target
	/// folder, and reaches into App the way the tray menu does.
	/// </summary>
	public class Tray : IDisposable {

		public readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		public readonly string Pictures;

		public Tray()
		{
			Pictures = Path.Combine(Folder, "Pictures");
			Directory.CreateDirectory(Pictures);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
		}

		public void Dispose()
		{
			Directory.Delete(Folder, true);
		}

		/// <summary>A configuration saved as after a first run, with pictures going to Pictures as PNG.</summary>
		public Config SaveConfig(Action<Config> change = null)
		{
			Config config = new Config("PasteOff");
			config.Load();
			config.Canary = "configured";
			config.UserTargetFolder = Pictures;
			config.ImageFormat = Settings.ImageFormats.PNG;
			change?.Invoke(config);
			config.Save();
			return config;
		}

		/// <summary>
		/// Starts App as Main does, holding a picture as if taken from the clipboard; Mono's
		/// clipboard carries only text, and some text so that App can read it at all.
		/// </summary>
		public App Start(Action<Config> change = null)
		{
			SaveConfig(change);
			App app = new App();
			Clipboard.SetText("before");
			app.GetType().GetField("theImage", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(app, new System.Drawing.Bitmap(8, 8));
			return app;
		}

		public static T Get<T>(object target, string field)
		{
			return (T) target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		}

		public static object Call(object target, string method, params object[] args)
		{
			return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
		}

		/// <summary>Runs act on the first modal dialog that opens while the returned timer lives.</summary>
		public static IDisposable OnDialog(Action<Form> act)
		{
			Timer timer = new Timer { Interval = 50 };
			timer.Tick += (s, e) => {
				foreach (Form form in Application.OpenForms)
					if (form.Modal && form.Visible) {
						timer.Stop();
						act(form);
						return;
					}
			};
			timer.Start();
			return timer;
		}
	}
}
