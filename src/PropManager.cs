namespace ActionCommander
{
	/// <summary>
	/// Holds props; the most recently constructed manager becomes Instance.
	/// </summary>
	public class PropManager : GameObjectManager
	{
		private static PropManager ms_instance;

		public static PropManager Instance
		{
			get
			{
				return ms_instance;
			}
		}

		public PropManager()
		{
			ms_instance = this;
		}
	}
}
