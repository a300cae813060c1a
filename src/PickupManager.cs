namespace ActionCommander
{
	/// <summary>
	/// Holds pickups; the most recently constructed manager becomes Instance.
	/// </summary>
	public class PickupManager : GameObjectManager
	{
		private static PickupManager ms_instance;

		public static PickupManager Instance
		{
			get
			{
				return ms_instance;
			}
		}

		public PickupManager()
		{
			ms_instance = this;
		}
	}
}
