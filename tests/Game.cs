using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Sce.PlayStation.Core.Environment;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ActionCommander.Tests
{
	/// <summary>
	/// Runs the game in this process as Main does, on an input script, and sets the save file
	/// aside for the test's length.
	/// </summary>
	public class Game : IDisposable
	{
		public const string SaveFile = "/Documents/SaveData.txt";

		/// <summary>
		/// A first-frame step that acts as the end of the startup logos, so the title comes up at once.
		/// </summary>
		public static readonly Action SkipLogos = () => ScreenManager.Instance.Result = ScreenManager.ResultType.Start;

		/// <summary>
		/// Continue through the eight tutorial pages.
		/// </summary>
		public static readonly object[] Tutorial = { Button(44), Button(44), Button(44), Button(44), Button(44), Button(44), Button(44), Button(44) };

		/// <summary>
		/// From the title, Start, the world 1 cutscene's 22 slides skipped by taps, the eight
		/// tutorial pages and the level banner, into play on level 1.
		/// </summary>
		public static readonly object[] NewGame = { SkipLogos, Button(23), "wait 5", SkipSlides(22), Tutorial, "wait 70" };

		/// <summary>
		/// From the title with a save, Start and Continue, into play on the saved level.
		/// </summary>
		public static readonly object[] ContinueGame = { SkipLogos, Button(23), "wait 2", Button(34), "wait 70" };

		private string m_savedGame;

		public Game()
		{
			Directory.CreateDirectory("/Documents");
			if (File.Exists(SaveFile))
			{
				m_savedGame = File.ReadAllText(SaveFile);
				File.Delete(SaveFile);
			}
		}

		public void Dispose()
		{
			File.Delete(SaveFile);
			if (m_savedGame != null)
			{
				File.WriteAllText(SaveFile, m_savedGame);
			}
		}

		/// <summary>
		/// Strings are input script lines; actions run on the game thread where they stand. Returns
		/// what the stand-in printed.
		/// </summary>
		public static string Run(params object[] script)
		{
			InputScript.Load();
			_add(script);

			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			try
			{
				Application.Main(new string[0]);
			}
			catch (InputScript.EndedException)
			{
			}
			finally
			{
				Console.SetOut(console);
			}
			return output.ToString();
		}

		private static void _add(object[] script)
		{
			foreach (object step in script)
			{
				if (step is object[] steps)
				{
					_add(steps);
				}
				else if (step is Action action)
				{
					InputScript.Add(action);
				}
				else
				{
					InputScript.Add((string)step);
				}
			}
		}

		/// <summary>
		/// A tap on the button whose bottom edge is y UI units up; buttons span the screen's centre.
		/// </summary>
		public static string Button(int y)
		{
			return "touch 0 " + (0.5f - (y + 4) * 8 / 544.0f).ToString(CultureInfo.InvariantCulture) + " 1";
		}

		/// <summary>
		/// A tap a slide, each skipping one.
		/// </summary>
		public static object[] SkipSlides(int slides)
		{
			object[] taps = new object[slides];
			Array.Fill(taps, "touch 0.2 0.2 1");
			return taps;
		}

		/// <summary>
		/// A save file at the level, with the other values a new game has.
		/// </summary>
		public static void WriteSave(int level, int highscore = 0)
		{
			File.WriteAllLines(SaveFile, new string[] { level.ToString(), "0", highscore.ToString(), "1", "0", "True", "True", "5" });
		}

		/// <summary>
		/// A step of the script that runs code on the game thread.
		/// </summary>
		public static Action Do(Action action)
		{
			return action;
		}

		/// <summary>
		/// The screen now up.
		/// </summary>
		public static Screen Screen
		{
			get { return (Screen)typeof(ScreenManager).GetField("m_currentScreen", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ScreenManager.Instance); }
		}

		public static PlayerController Player
		{
			get { return (PlayerController)PlayerManager.Instance.getGameObjectByIndex(0); }
		}
	}
}
