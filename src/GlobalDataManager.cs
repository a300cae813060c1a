using System;
using System.IO;

namespace ActionCommander
{
	/// <summary>
	/// Progress, scores and settings. Save writes them to one file in the documents folder and
	/// the constructor reads it back.
	/// </summary>
	public class GlobalDataManager
	{
		public static readonly int m_sensitivityCount = 10;

		/// <summary>
		/// Four worlds of six levels; the sixth level of each world is its boss level.
		/// </summary>
		public static string[] LevelNames = new string[]
		{
			"Level01", "Level02", "Level03", "Level04", "Level05", "Level06",
			"Level07", "Level08", "Level09", "Level10", "Level11", "Level12",
			"Level13", "Level14", "Level15", "Level16", "Level17", "Level18",
			"Level19", "Level20", "Level21", "Level22", "Level23", "Level24"
		};

		private static readonly int m_levelsPerWorld = 6;
		private static readonly string m_saveFileName = "/Documents/SaveData.txt";

		private static GlobalDataManager ms_instance;

		private int m_currentLevel = 0;
		private int m_currentScore = 0;
		private int m_levelScore = 0;
		private int m_currentBonus = 0;
		private int m_levelKills = 0;
		private int m_currentRating = 0;
		private float m_currentPlaytime = 0.0f;
		private int m_currentWeaponLevel = 1;
		private int m_currentWeaponLevelBlibs = 0;
		private int m_highscore = 0;
		private bool m_sfxOn = true;
		private bool m_musicOn = true;
		private int m_sensitivity = m_sensitivityCount / 2;
		private bool m_mustShowTutorial = true;
		private bool m_gameCompleted = false;

		public static GlobalDataManager Instance
		{
			get { return ms_instance; }
		}

		public int CurrentLevel { get { return m_currentLevel; } }
		public int CurrentWorld { get { return m_currentLevel / m_levelsPerWorld; } }
		public bool FirstLevelInWorld { get { return m_currentLevel % m_levelsPerWorld == 0; } }
		public bool LastLevelInWorld { get { return (m_currentLevel + 1) % m_levelsPerWorld == 0; } }
		public bool GameCompleted { get { return m_gameCompleted; } set { m_gameCompleted = value; } }
		public bool MustShowTutorial { get { return m_mustShowTutorial; } set { m_mustShowTutorial = value; } }
		public int CurrentScore { get { return m_currentScore; } }
		public int LevelScore { get { return m_levelScore; } set { m_levelScore = value; } }
		public int CurrentBonus { get { return m_currentBonus; } }
		public int LevelKills { get { return m_levelKills; } set { m_levelKills = value; } }
		public int CurrentRating { get { return m_currentRating; } set { m_currentRating = value; } }
		public float CurrentPlaytime { get { return m_currentPlaytime; } set { m_currentPlaytime = value; } }
		public int CurrentWeaponLevel { get { return m_currentWeaponLevel; } set { m_currentWeaponLevel = value; } }
		public int CurrentWeaponLevelBlibs { get { return m_currentWeaponLevelBlibs; } set { m_currentWeaponLevelBlibs = value; } }
		public int Highscore { get { return m_highscore; } }
		public int Sensitivity { get { return m_sensitivity; } set { m_sensitivity = value; } }

		/// <summary>
		/// The sensitivity from 0 at the lowest level to 1 at the highest.
		/// </summary>
		public float SensitivityRatio
		{
			get { return m_sensitivity / (float)(m_sensitivityCount - 1); }
		}

		/// <summary>
		/// The audio reads only SoundManager's switch, so each change is passed on.
		/// </summary>
		public bool SfxOn
		{
			get { return m_sfxOn; }
			set { m_sfxOn = value; SoundManager.Instance.SfxOn = value; }
		}

		public bool MusicOn
		{
			get { return m_musicOn; }
			set { m_musicOn = value; SoundManager.Instance.MusicOn = value; }
		}

		public GlobalDataManager()
		{
			ms_instance = this;

			if (File.Exists(m_saveFileName))
			{
				string[] lines = File.ReadAllLines(m_saveFileName);
				m_currentLevel = int.Parse(lines[0]);
				m_currentScore = int.Parse(lines[1]);
				m_highscore = int.Parse(lines[2]);
				m_currentWeaponLevel = int.Parse(lines[3]);
				m_currentWeaponLevelBlibs = int.Parse(lines[4]);
				m_sfxOn = bool.Parse(lines[5]);
				m_musicOn = bool.Parse(lines[6]);
				m_sensitivity = int.Parse(lines[7]);
			}

			SfxOn = m_sfxOn;
			MusicOn = m_musicOn;
		}

		public void Save()
		{
			File.WriteAllLines(m_saveFileName, new string[]
			{
				m_currentLevel.ToString(),
				m_currentScore.ToString(),
				m_highscore.ToString(),
				m_currentWeaponLevel.ToString(),
				m_currentWeaponLevelBlibs.ToString(),
				m_sfxOn.ToString(),
				m_musicOn.ToString(),
				m_sensitivity.ToString()
			});
		}

		/// <summary>
		/// A thousand points a star and ten points for each second under three minutes.
		/// </summary>
		public void calculateBonus()
		{
			m_currentBonus = m_currentRating * 1000 + Math.Max(0, 180 - (int)m_currentPlaytime) * 10;
		}

		/// <summary>
		/// Banks the level's score and bonus into the current score and moves to the next level.
		/// Returns false when no level is left; the last level then stays current.
		/// </summary>
		public bool advanceLevel()
		{
			m_currentScore += m_levelScore + m_currentBonus;
			m_levelScore = 0;
			m_currentBonus = 0;

			if (m_currentLevel + 1 >= LevelNames.Length)
			{
				return false;
			}

			m_currentLevel++;
			return true;
		}

		/// <summary>
		/// True when the score beats the highscore, which then takes its value.
		/// </summary>
		public bool postScore(int score)
		{
			if (score > m_highscore)
			{
				m_highscore = score;
				return true;
			}

			return false;
		}

		public void startNewGame()
		{
			resetGlobalStats();
		}

		public void resetLevelStats()
		{
			m_levelScore = 0;
			m_levelKills = 0;
			m_currentRating = 0;
			m_currentBonus = 0;
			m_currentPlaytime = 0.0f;
		}

		/// <summary>
		/// Back to the first level with no score and the first weapon; the highscore and the
		/// settings stay.
		/// </summary>
		public void resetGlobalStats()
		{
			m_currentLevel = 0;
			m_currentScore = 0;
			m_currentWeaponLevel = 1;
			m_currentWeaponLevelBlibs = 0;
		}
	}
}
