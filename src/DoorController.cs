using Sce.PlayStation.Core;

namespace ActionCommander
{
	/// <summary>
	/// A door at the centre of its cell. While closed it blocks movement, bullets, sight and
	/// sound; it opens for good when the player comes near, the locked ones only for a player
	/// holding their key.
	/// </summary>
	public class DoorController : GameObjectController
	{
		private static readonly float m_openDistance = 1.5f;
		/// <summary>
		/// Doors are drawn from the map's tile atlas; DoorLocked1 uses tile 240 and the others
		/// follow in ObjectType order.
		/// </summary>
		private static readonly int m_firstDoorTile = 240;
		private static readonly int m_atlasColumns = 16;

		private ObjectType m_type;
		private int m_orientation;
		private bool m_open = false;

		public bool CollisionEnabled
		{
			get { return !m_open; }
		}

		/// <summary>
		/// 0 spans the cell along X, 1 along Z.
		/// </summary>
		public int Orientation
		{
			get { return m_orientation; }
		}

		public DoorController(Vector2 position, ObjectType type, int orientation)
		{
			m_position = position;
			m_type = type;
			m_orientation = orientation;
		}

		public override void update(float deltaTime)
		{
			PlayerController player = (PlayerController)PlayerManager.Instance.getGameObjectByIndex(0);
			if (!m_open && player != null &&
				(player.Camera.Position2D - m_position).Length() < m_openDistance &&
				_canOpen(player))
			{
				m_open = true;
			}
		}

		private bool _canOpen(PlayerController player)
		{
			switch (m_type)
			{
				case ObjectType.DoorLocked1:
				case ObjectType.DoorLocked2:
				case ObjectType.DoorLocked3:
				case ObjectType.DoorLocked4:
					// DoorLocked1 to 4 take the red, green, blue and yellow keys, pickup types 1 to 4.
					return player.HasPickup((PickupController.PickupType)(m_type - ObjectType.DoorLocked1 + 1));
				default:
					return true;
			}
		}

		public override void render()
		{
			if (!m_open)
			{
				int tile = m_firstDoorTile + (m_type - ObjectType.DoorLocked1) - 1;
				float cell = 1.0f / m_atlasColumns;

				// The unit quad spans -1..1, so it is halved to fill the cell, and turned a quarter
				// for orientation 1.
				Renderer.Instance.FogOn = true;
				Renderer.Instance.UVTransform = new Vector4(cell, cell, (tile % m_atlasColumns) * cell, (tile / m_atlasColumns) * cell);
				Renderer.Instance.WorldMatrix = Matrix4.Translation(new Vector3(m_position.X, 0.5f, m_position.Y)) *
					Matrix4.RotationY(m_orientation * FMath.PI * 0.5f) *
					Matrix4.Scale(new Vector3(0.5f, 0.5f, 1.0f));
				Renderer.Instance.drawQuad(MapController.Instance.Texture);
			}
		}
	}
}
