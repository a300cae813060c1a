namespace ActionCommander
{
	/// <summary>
	/// Holds doors; the most recently constructed manager becomes Instance.
	/// </summary>
	public class GenericObjectManager : GameObjectManager
	{
		private static GenericObjectManager ms_instance;

		public static GenericObjectManager Instance
		{
			get
			{
				return ms_instance;
			}
		}

		public GenericObjectManager()
		{
			ms_instance = this;
		}
	}
}
