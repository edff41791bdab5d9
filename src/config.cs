/*
 * Keeps user settings in a Settings object that is written as XML to a file in a per-application
 * folder under the roaming application data folder. The constructor sets that folder and creates
 * it, and throws if it still does not exist. Load reads the file, falls back to a new Settings on
 * any failure and fills in a default target folder; Save overwrites the file. The properties read
 * and write Settings fields directly, so Load must run first, because settings is null until then.
 * Static helpers map ImageFormats to a file extension and to a GDI+ ImageFormat.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace PasteOff {
	/// <summary>
	/// XmlSerializer writes these public fields, with enum fields stored by member name.
	/// </summary>
	[Serializable]
	public class Settings {
		public enum OverwriteActions {Prompt, Overwrite, Renumber};
		public enum ImageFormats {JPG, PNG, BMP, TIF};
		public enum ClipOutput {None, LocalFilename, CustomText};

		public OverwriteActions overwritePreference;
		public string userTargetFolder;
		public string appToRun;
		public ImageFormats imageFormat;
		public bool runApp;

		public ClipOutput clipOutput;
		public string clipCustomText;
		public string canary; // to test for first run.
	}
	
	public class Config {
		string appName;
		Settings settings;
		string appDataFolder; // exactly where the config file is stored.
		string configFileName; // config file name for appName
		
		// static util functions
		public static string ImageFormatFilenameExt(Settings.ImageFormats format)
		{
			// Any value outside the four members, such as (ImageFormats)7, gets jpg.
			switch (format)
			{
				case Settings.ImageFormats.JPG:
					return "jpg";
				case Settings.ImageFormats.PNG:
					return "png";
				case Settings.ImageFormats.BMP:
					return "bmp";
				case Settings.ImageFormats.TIF:
					return "tif";
				default:
					return "jpg";
			}
		}

		public static System.Drawing.Imaging.ImageFormat SystemImageFormat(Settings.ImageFormats format)
		{
			// Keeps the same fallback as ImageFormatFilenameExt, so the extension always matches
			// the encoder.
			switch (format)
			{
				case Settings.ImageFormats.JPG:
					return System.Drawing.Imaging.ImageFormat.Jpeg;
				case Settings.ImageFormats.PNG:
					return System.Drawing.Imaging.ImageFormat.Png;
				case Settings.ImageFormats.BMP:
					return System.Drawing.Imaging.ImageFormat.Bmp;
				case Settings.ImageFormats.TIF:
					return System.Drawing.Imaging.ImageFormat.Tiff;
				default:
					return System.Drawing.Imaging.ImageFormat.Jpeg;
			}
		}

		// properties
		public string AppDataFolder { get { return appDataFolder; } }
		/// <summary>
		/// Joined with a backslash, for example ...\PasteOff\config.bin.
		/// </summary>
		public string ConfigFile { get { return appDataFolder + @"\" + configFileName; } }
		public string Canary { get {return settings.canary;} set {settings.canary=value;}}

		public Settings.ClipOutput ClipOutputType { get { return settings.clipOutput; } set { settings.clipOutput = value; } }
		public string ClipCustomText { get { return settings.clipCustomText; } set { settings.clipCustomText = value; } }

		public bool RunApp { get { return settings.runApp; } set { settings.runApp = value; } }
		public string AppToRun { get { return settings.appToRun; } set { settings.appToRun = value; } }

		public string UserTargetFolder { get { return settings.userTargetFolder; } set { settings.userTargetFolder = value; } }
		public Settings.OverwriteActions OverwriteAction { get { return settings.overwritePreference; } set { settings.overwritePreference = value; } }
		public Settings.ImageFormats ImageFormat { get { return settings.imageFormat; } set { settings.imageFormat = value; } }

		public Config(string AppName)
		{
			// The file holds XML from XmlSerializer, despite its extension.
			configFileName = "config.bin";
			
			appName = AppName;
			
			// create the subfolder for this app in the users application data folder
			appDataFolder  = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\" + AppName;
			// Errors from CreateDirectory are ignored; the Exists check below decides whether
			// construction fails.
			try {
				Directory.CreateDirectory (AppDataFolder);
			} catch{}

			if (Directory.Exists(AppDataFolder) == false)
				throw new Exception("Could not create AppData subfolder");
				
		}
		
		public void Load()
		{
			// deserialize the settings
			try{
				// FileMode.Open throws when the file is missing. The outer catch absorbs that,
				// leaving settings unchanged.
				FileStream fs = new FileStream(ConfigFile, FileMode.Open);
				try
				{
					XmlSerializer formatter = new XmlSerializer(typeof(Settings));
					// Deserialize the settings from the file and 
					// assign the reference to the local variable.
					settings = (Settings) formatter.Deserialize(XmlReader.Create(fs));
				}
				catch(InvalidOperationException e)
				{
					Console.WriteLine("Failed to deserialize. Reason: " + e.Message);
					// The rethrow runs after finally closes the stream and ends in the outer empty
					// catch, so a damaged file falls back to defaults.
					throw;
				}
				finally
				{
					fs.Close();
				}
			} catch {
				
			}
			
			// A new Settings has zero values: Prompt, JPG, ClipOutput.None, runApp false and a
			// null canary.
			if (settings == null) {
				settings = new Settings();
			}

			// Only a null folder gets My Pictures; an empty string is kept.
			if (settings.userTargetFolder == null)
				settings.userTargetFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
			
		}
		public void Save()
		{
			try {
				// FileMode.Create replaces an existing file. Every failure is ignored, so callers
				// get no sign that saving failed.
				FileStream fs = new FileStream(ConfigFile, FileMode.Create);

				// Construct an XmlSerializer and use it to serialize the data to the stream.
				XmlSerializer formatter = new XmlSerializer(typeof(Settings));
				try
				{
					formatter.Serialize(fs, settings);
				}
				catch (InvalidOperationException e)
				{
					Console.WriteLine("Failed to serialize. Reason: " + e.Message);
					throw;
				}
				finally
				{
					fs.Close();
				}
			} catch {
				
			}
		}

	}
}
