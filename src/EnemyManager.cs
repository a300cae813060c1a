/*
 * Tracks enemies through a shared instance set by the latest constructor, counting each
 * registration in EnemiesAlive at once, before the object joins the update list; clear resets the
 * count, and nothing in this class lowers it.
 */
namespace ActionCommander
{
	public class EnemyManager : GameObjectManager
	{
		private static EnemyManager ms_instance = null;
		public static EnemyManager Instance { get { return ms_instance; } }

		private float m_hitOffset = 0.1f;
		public float HitOffset { get { return m_hitOffset; } }

		private int m_enemiesAlive = 0;
		public int EnemiesAlive { get { return m_enemiesAlive; } set { m_enemiesAlive = value; } }

		public EnemyManager()
		{
			ms_instance = this;
		}

		public override void register(IGameObject gameObject)
		{
			base.register(gameObject);

			EnemiesAlive++;
		}

		public override void clear()
		{
			base.clear();

			EnemiesAlive = 0;
		}
	}
}
