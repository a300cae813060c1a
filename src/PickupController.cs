using Sce.PlayStation.Core;

namespace ActionCommander
{
	/// <summary>
	/// An item the player collects by walking up to it. A pickup the player refuses stays.
	/// </summary>
	public class PickupController : PropController
	{
		/// <summary>
		/// The keys are 1 to 4 in the order of the HUD's keycard slots.
		/// </summary>
		public enum PickupType
		{
			HealthPack = 0,
			KeyRed = 1,
			KeyGreen = 2,
			KeyBlue = 3,
			KeyYellow = 4
		}

		private static readonly float m_pickupDistance = 0.5f;

		private PickupType m_type;

		public PickupController(PickupType type, Vector2 position, string animationName)
			: base(position, animationName)
		{
			m_type = type;
		}

		public override void update(float deltaTime)
		{
			base.update(deltaTime);

			// Only a player in play collects, so nothing is taken behind the menus.
			PlayerController player = (PlayerController)PlayerManager.Instance.getGameObjectByIndex(0);
			if (m_active && player != null &&
				(player.CurrentState == PlayerController.State.Controllable || player.CurrentState == PlayerController.State.Dashing) &&
				(player.Camera.Position2D - m_position).Length() < m_pickupDistance &&
				player.onPickup(m_type))
			{
				m_active = false;
				PickupManager.Instance.unregister(this);
			}
		}
	}
}
