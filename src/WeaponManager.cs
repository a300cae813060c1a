using Sce.PlayStation.Core.Graphics;

namespace ActionCommander
{
	/// <summary>
	/// The weapon table. Index 0 is the dash; the player's weapon levels run from 1 to Count - 1.
	/// </summary>
	public class WeaponManager
	{
		private static WeaponManager ms_instance;

		/// <summary>
		/// Damage per hit, the dash first; the top levels reach the foes and bosses with hundreds
		/// of thousands of hit points.
		/// </summary>
		private static readonly int[] m_hitPoints = new int[] { 200, 25, 60, 150, 400, 1000, 2500, 6000, 12000, 25000, 50000 };
		private static readonly int m_frameCount = 4;

		private WeaponInfo[] m_weapons;

		public static WeaponManager Instance
		{
			get { return ms_instance; }
		}

		public int Count
		{
			get { return m_weapons.Length; }
		}

		public WeaponManager()
		{
			ms_instance = this;

			m_weapons = new WeaponInfo[m_hitPoints.Length];
			for (int i = 0; i < m_weapons.Length; i++)
			{
				m_weapons[i].HitPoints = m_hitPoints[i];
				m_weapons[i].BlibsToNextLevel = 4 + 2 * i;
				m_weapons[i].HudTexture = new Texture2D("/Application/Resources/Textures/AC_HUD_Gun" + i + ".png", false);
				m_weapons[i].HudTexture.SetFilter(TextureFilterMode.Nearest);
				m_weapons[i].FrameCount = m_frameCount;
				m_weapons[i].SoundName = (i < 4) ? "WEAPON_Player_Pistol_Light" : (i < 7) ? "WEAPON_Player_Pistol_L3" : "WEAPON_Player_Pistol_L4";
				m_weapons[i].ScoreMulitplier = 1.0f + 0.1f * i;
			}
		}

		public WeaponInfo getWeaponByIndex(int index)
		{
			return m_weapons[index];
		}
	}
}
