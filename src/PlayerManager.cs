/*
 * Keeps a static Instance pointing at the last PlayerManager constructed, for global access.
 */
namespace ActionCommander
{
	public class PlayerManager : GameObjectManager
	{
		#region Singletone

		static PlayerManager ms_instance;

		public PlayerManager()
		{
			ms_instance = this;
		}

		public static PlayerManager Instance
		{
			get
			{
				return ms_instance;
			}
		}

		#endregion
	}
}
