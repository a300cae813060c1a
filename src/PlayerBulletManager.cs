namespace ActionCommander
{
	/// <summary>
	/// Holds the player's bullets; the most recently constructed manager becomes Instance.
	/// </summary>
	public class PlayerBulletManager : GameObjectManager
	{
		private static PlayerBulletManager ms_instance;

		public static PlayerBulletManager Instance
		{
			get
			{
				return ms_instance;
			}
		}

		public PlayerBulletManager()
		{
			ms_instance = this;
		}
	}
}
