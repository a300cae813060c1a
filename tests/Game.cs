using System;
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
			foreach (object step in script)
			{
				if (step is Action action)
				{
					InputScript.Add(action);
				}
				else
				{
					InputScript.Add((string)step);
				}
			}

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
