// Example doing the editor's part: opens a project from a plain text file, loads a script's DLL as the editor
// does, calls its EntryPoint.FromVegas on that project and prints what the script left.
// Usage: Sony.Vegas.exe SCRIPT.dll PROJECT.txt, the project a line each:
//   track video|audio, event MS, effect plain, effect ofx [VALUE] [bypassed]
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;

namespace Sony.Vegas
{
	public static class Program
	{
		const string Name = "{BCDA0289-71C3-438a-BB60-6AFC1715AEAD}";

		public static void Main(string[] args)
		{
			var vegas = new Vegas { Project = new Project(), Cursor = new Timecode(0) };
			var tracks = vegas.Project.Tracks;
			foreach (string line in File.ReadAllLines(args[1]))
			{
				string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0)
					continue;
				Track track = tracks.LastOrDefault();
				switch (words[0])
				{
					case "track":
						tracks.Add(words[1] == "video" ? new VideoTrack() : new Track());
						break;
					case "event":
						var start = new Timecode(double.Parse(words[1], CultureInfo.InvariantCulture));
						track.Events.Add(track.IsVideo() ? new VideoEvent { Start = start } : new TrackEvent { Start = start });
						break;
					case "effect":
						var effect = new Effect { Bypass = words.Contains("bypassed") };
						int value;
						if (words[1] == "ofx")
						{
							effect.OFXEffect = new OFXEffect();
							if (words.Length > 2 && int.TryParse(words[2], out value))
								effect.OFXEffect.Parameters.Add(new OFXIntegerParameter { Name = Name, Value = value });
						}
						((VideoEvent)track.Events.Last()).Effects.Add(effect);
						break;
					default:
						throw new FormatException("Unknown project line: " + line);
				}
			}

			Type type = Assembly.LoadFrom(args[0]).GetType("EntryPoint");
			type.GetMethod("FromVegas").Invoke(Activator.CreateInstance(type), new object[] { vegas });

			Console.WriteLine("cursor: {0} ms", vegas.Cursor.ToMilliseconds());
			foreach (Track track in tracks)
				foreach (TrackEvent evt in track.Events.Where(e => e.IsVideo()))
					foreach (Effect effect in ((VideoEvent)evt).Effects)
					{
						var parameter = effect.IsOFX ? effect.OFXEffect.FindParameterByName(Name) as OFXIntegerParameter : null;
						Console.WriteLine("event at {0} ms: {1}{2}, {3}", evt.Start.ToMilliseconds(), effect.IsOFX ? "ofx" : "plain",
							parameter == null ? "" : " " + parameter.Value, effect.Bypass ? "bypassed" : "not bypassed");
					}
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\GalnoNor\VegasScriptResult"))
			{
				if (key == null)
					Console.WriteLine("registry: no key");
				else
					foreach (string name in new[] { "Error", "ErrorMessage", "Result" })
						Console.WriteLine("registry {0}: {1}", name, key.GetValue(name));
			}
		}
	}
}
