/*
 * Loads a grid-based level from a binary map file, spawns its enemies, props, pickups, doors and
 * exit marker through the object managers, and turns the wall and floor grids into two stacked
 * textured meshes that render draws. The m_walls and m_floors arrays filled by load drive both the
 * mesh building and the collision code, so load must run before render or any query.
 * processMovement and hitTestWalls cast a short ray against the four walls of the cell the mover
 * stands in, plus any collision-enabled door centred in that cell, while castRay walks from cell
 * to cell for line-of-sight checks. hitTestPlayers and hitTestEnemies test a movement segment
 * against circles around the players and enemies held by their managers.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace ActionCommander
{

	public class MapController
	{

		/// <summary>
		/// Result of one ray-versus-wall test; castRayToCellWalls and castRayToDoor produce lists
		/// of these, in no particular order.
		/// </summary>
		public struct RayCastInfo
		{
			/// <summary>
			/// The wall record value the hit came from, with 0x00ff0000 ORed in for walls along an
			/// x line, so processMovement can pass it back as skipWallID and ignore that wall on
			/// its next cast.
			/// </summary>
			public int WallID;
			/// <summary>
			/// Parameter along the ray: the hit point is Origin + Direction * T. It is not clamped,
			/// so it can be negative or above 1; callers filter it.
			/// </summary>
			public float T;
			/// <summary>
			/// Unit vector pointing away from the wall towards the side the ray arrives from, used
			/// by processMovement to slide along the wall.
			/// </summary>
			public Vector2 Normal;
		}

		public enum WallType
		{
			None,
			North,
			East,
			South,
			West
		}

		/// <summary>
		/// Applied as a relative factor: castRayToDoor multiplies thickness by 1 plus this value,
		/// so a thickness of 0.2 becomes 0.202.
		/// </summary>
		private static readonly float m_doorThicknessEpsilon = 0.01f;

		private struct EnemySpawnPoint
		{
			public Vector2 CellPosition;

			public EnemySpawnPoint(Vector2 cellPosition)
			{
				CellPosition = cellPosition;
			}
		}

		private struct PropSpawnPoint
		{
			public Vector2 CellPosition;
			public string AnimationName;

			public PropSpawnPoint(Vector2 cellPosition, string animationName)
			{
				CellPosition = cellPosition;
				AnimationName = animationName;
			}
		}

		/// <summary>
		/// Set by the constructor, so Instance returns whichever MapController was created last.
		/// </summary>
		private static MapController ms_instance;

		private int m_width;
		private int m_depth;
		/// <summary>
		/// One record per grid corner, (Width+1) by (Depth+1), row-major by z. The low 16 bits hold
		/// layer 0 and the high 16 bits layer 1; within each half the high byte is the atlas index
		/// plus one of the wall along line z from x to x+1, and the low byte that of the wall along
		/// line x from z to z+1. Zero means no wall, and collision reads only the low half.
		/// </summary>
		private uint[] m_walls;
		/// <summary>
		/// One record per cell, Width by Depth, row-major by z, split into halves as in m_walls.
		/// Within a half the high byte is the floor's atlas index plus one and the low byte the
		/// ceiling's; processMovement treats a zero floor byte in the low half as a cell that
		/// cannot be entered.
		/// </summary>
		private uint[] m_floors;

		/// <summary>
		/// Mesh for layer 0, spanning height 0 to 1; the top buffer holds layer 1, spanning height
		/// 1 to 2. Both are rebuilt by load and drawn by render.
		/// </summary>
		private VertexBuffer m_vertexBufferBottom;
		private VertexBuffer m_vertexBufferTop;

		private Texture2D m_texture;

		/// <summary>
		/// Centre of the spawn cell, e.g. cell (3, 7) gives (3.5, 7.5); the angle is read from the
		/// file as a raw float.
		/// </summary>
		private Vector2 m_playerSpawnPoint;
		private float m_playerSpawnAngle;

		/// <summary>
		/// Centre of the exit cell, computed the same way as the spawn point.
		/// </summary>
		private Vector2 m_exitPoint;

		public static MapController Instance
		{
			get { return ms_instance; }
		}

		public int Width { get { return m_width; } }
		public int Depth { get { return m_depth; } }
		public Vector2 PlayerSpawnPoint { get { return m_playerSpawnPoint; } }
		public float PlayerSpawnAngle { get { return m_playerSpawnAngle; } }
		public Vector2 ExitPoint { get { return m_exitPoint; } }
		public Texture2D Texture { get { return m_texture; } }

		/// <summary>
		/// Publishing the instance here lets the collision code and other classes reach the map
		/// through MapController.Instance.
		/// </summary>
		public MapController() {
			ms_instance = this;
		}

		/// <summary>
		/// Disposes the old meshes before building new ones from the current grids, so the previous
		/// vertex buffers are released rather than replaced while still allocated.
		/// </summary>
		private void _updateVertexBuffer()
		{
			if (m_vertexBufferBottom != null) {
				m_vertexBufferBottom.Dispose();
			}
			if (m_vertexBufferTop != null) {
				m_vertexBufferTop.Dispose();
			}
			m_vertexBufferBottom = _buildVertexBuffer(0);
			m_vertexBufferTop = _buildVertexBuffer(1);
		}

		/// <summary>
		/// Creates the object for one map entry at the centre of cell (cellX, cellY) and hands it
		/// to the manager that owns its kind; an ObjectType with no case here creates nothing.
		/// </summary>
		private void _spawnObject(ObjectType objectType, int cellX, int cellY) {

			// Objects sit at cell centres, e.g. cell (2, 5) gives (2.5, 5.5); castRayToDoor
			// depends on doors being placed exactly here.
			Vector2 position = new Vector2(cellX, cellY) + new Vector2 (0.5f, 0.5f);

			switch (objectType) {
			case ObjectType.Enemy1:
				{
					// Enemies and bosses are registered and then started; props, pickups and doors
					// below are only registered.
					EnemyController enemyController = new EnemyControllerType1 (position, null);
					EnemyManager.Instance.register (enemyController);
					enemyController.start ();
					break;
				}
			case ObjectType.Enemy2:
				{
					EnemyController enemyController = new EnemyControllerType2 (position, null);
					EnemyManager.Instance.register (enemyController);
					enemyController.start ();
					break;
				}
			case ObjectType.Enemy3:
				{
					EnemyController enemyController = new EnemyControllerType3 (position, null);
					EnemyManager.Instance.register (enemyController);
					enemyController.start ();
					break;
				}
			case ObjectType.Enemy4:
				{
					EnemyController enemyController = new EnemyControllerType4 (position, null);
					EnemyManager.Instance.register (enemyController);
					enemyController.start ();
					break;
				}
			case ObjectType.Enemy5:
				{
					EnemyController enemyController = new EnemyControllerType5 (position, null);
					EnemyManager.Instance.register (enemyController);
					enemyController.start ();
					break;
				}
			case ObjectType.Enemy6:
				{
					EnemyController enemyController = new EnemyControllerType6 (position, null);
					EnemyManager.Instance.register (enemyController);
					enemyController.start ();
					break;
				}
			case ObjectType.Enemy7:
				{
					EnemyController enemyController = new EnemyControllerType7 (position, null);
					EnemyManager.Instance.register (enemyController);
					enemyController.start ();
					break;
				}
			case ObjectType.Enemy8:
				{
					EnemyController enemyController = new EnemyControllerType8 (position, null);
					EnemyManager.Instance.register (enemyController);
					enemyController.start ();
					break;
				}
			case ObjectType.Boss1:
				{
					EnemyController enemyController = new BossControllerType1 (position, null);
					EnemyManager.Instance.register (enemyController);
					enemyController.start ();
					break;
				}
			case ObjectType.Boss2:
				{
					EnemyController enemyController = new BossControllerType2 (position, null);
					EnemyManager.Instance.register (enemyController);
					enemyController.start ();
					break;
				}
			case ObjectType.Boss3:
				{
					EnemyController enemyController = new BossControllerType3 (position, null);
					EnemyManager.Instance.register (enemyController);
					enemyController.start ();
					break;
				}
			case ObjectType.Boss4:
				{
					EnemyController enemyController = new BossControllerType4 (position, null);
					EnemyManager.Instance.register (enemyController);
					enemyController.start ();
					break;
				}
			case ObjectType.PropFire:
				{
					// Props go to PropManager, so hitTestEnemies and the door scans never see
					// them.
					GameObjectController go = new FireController(position);
					PropManager.Instance.register(go);
					break;
				}
			case ObjectType.PropEgg:
				{
					GameObjectController go = new EggController(position);
					PropManager.Instance.register(go);
					break;
				}
            case ObjectType.PropPilar:
                {
                    GameObjectController go = new PillarController(position);
                    PropManager.Instance.register(go);
                    break;
                }
            case ObjectType.PropSpeakers:
                {
                    GameObjectController go = new SpeakerController(position);
                    PropManager.Instance.register(go);
                    break;
                }
            case ObjectType.PropRod:
                {
                    GameObjectController go = new RodController(position);
                    PropManager.Instance.register(go);
                    break;
                }
            case ObjectType.PropWatercooler:
                {
                    GameObjectController go = new WatercoolerController(position);
                    PropManager.Instance.register(go);
                    break;
                }
            case ObjectType.PropPlant:
                {
                    GameObjectController go = new PlantController(position);
                    PropManager.Instance.register(go);
                    break;
                }
            case ObjectType.PropTrashbin:
                {
                    GameObjectController go = new TrashbinController(position);
                    PropManager.Instance.register(go);
                    break;
                }
            case ObjectType.PropTrashcan:
                {
                    GameObjectController go = new TrashcanController(position);
                    PropManager.Instance.register(go);
                    break;
                }
            case ObjectType.PropSolvono:
                {
                    GameObjectController go = new SolvonoController(position);
                    PropManager.Instance.register(go);
                    break;
                }
            case ObjectType.PropCabinet:
                {
                    GameObjectController go = new CabinetController(position);
                    PropManager.Instance.register(go);
                    break;
                }
            case ObjectType.PropPilon:
                {
                    GameObjectController go = new PilonController(position);
                    PropManager.Instance.register(go);
                    break;
                }
            case ObjectType.PropGlowStart:
                {
                    GameObjectController go = new StartController(position);
                    PropManager.Instance.register(go);
                    break;
                }
			case ObjectType.PropGlowExit:
				{
					GameObjectController go = new EndController(position);
					PropManager.Instance.register(go);
					break;
				}
			case ObjectType.Health:
				{
					// Each key colour maps to its own PickupType and a string name passed to the
					// pickup.
					GameObjectController go = new PickupController(PickupController.PickupType.HealthPack, position, "HealthPack");
					PickupManager.Instance.register(go);
					break;
				}
			case ObjectType.Key1:
				{
					GameObjectController go = new PickupController(PickupController.PickupType.KeyRed, position, "KeyRed");
					PickupManager.Instance.register(go);
					break;
				}
			case ObjectType.Key2:
				{
					GameObjectController go = new PickupController(PickupController.PickupType.KeyGreen, position, "KeyGreen");
					PickupManager.Instance.register(go);
					break;
				}
			case ObjectType.Key3:
				{
					GameObjectController go = new PickupController(PickupController.PickupType.KeyBlue, position, "KeyBlue");
					PickupManager.Instance.register(go);
					break;
				}
			case ObjectType.Key4:
				{
					GameObjectController go = new PickupController(PickupController.PickupType.KeyYellow, position, "KeyYellow");
					PickupManager.Instance.register(go);
					break;
				}
			case ObjectType.DoorLocked1:
			case ObjectType.DoorLocked2:
			case ObjectType.DoorLocked3:
			case ObjectType.DoorLocked4:
			case ObjectType.DoorGeneric:
			case ObjectType.Gate:
				{
					// Orientation 0 when both the cell above and below in z have layer-0 floor
					// data, so the passage runs along z and the door spans x; otherwise 1, a door
					// spanning z. This value decides which segment castRay and castRayToDoor test.
					int orientation = (_getFloorTileId (cellX, cellY + 1) > 0 && _getFloorTileId (cellX, cellY - 1) > 0) ? 0 : 1;
					DoorController go = new DoorController(position, objectType, orientation);
					GenericObjectManager.Instance.register(go);
					break;
				}
			}
		}

		/// <summary>
		/// Reads a map by name, replaces all managed objects with the ones it describes, then
		/// rebuilds the meshes and the tile texture. A read error part-way ends parsing, keeping
		/// the fields and objects already set, and the meshes and texture are still rebuilt
		/// afterwards.
		/// </summary>
		public void load(string name) {

			// Clearing first is needed because _spawnObject registers new objects into these
			// managers while the file is read; otherwise objects from the previous map would
			// remain.
			EnemyManager.Instance.clear();
			PropManager.Instance.clear();
			PickupManager.Instance.clear();
			PlayerBulletManager.Instance.clear();
			EnemyBulletManager.Instance.clear();
			GenericObjectManager.Instance.clear();

            // Maps are stored under the application resources folder with a .map extension, e.g.
            // name "level1" opens /Application/Resources/Maps/level1.map.
            string path = "/Application/Resources/Maps/" + name + ".map";
            System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            System.IO.BinaryReader reader = new System.IO.BinaryReader(fs);

            // Four-byte signature; when present it is followed by a version byte that selects the
            // record layout below.
            byte[] header = new byte[] { 65, 67, 77, 68 };
            string texture = "";
            
			byte version = 0;
			byte[] chunk = reader.ReadBytes (4);
			// Files without the signature are treated as version 0: the stream is rewound so the
			// first byte is read again as the width.
			if (chunk [0] == header [0] && chunk [1] == header [1] && chunk [2] == header [2] && chunk [3] == header [3]) {
				version = reader.ReadByte ();
			} else {
				reader.BaseStream.Position = 0;
			}
            
            try
            {
                m_width = reader.ReadByte();
                m_depth = reader.ReadByte();

                // Walls need one extra row and column because they lie on cell edges; a 4 by 3 map
                // has 5 * 4 = 20 wall records and 12 floor records.
                m_walls = new uint[(m_width + 1)*(m_depth + 1)];

                m_floors = new uint[m_width*m_depth];

				// Before version 2 each record is 16 bits and is copied into both halves, so layer
				// 1 matches layer 0; e.g. 0x0102 becomes 0x01020102.
				if (version < 2) {
					for (int i = 0; i < m_walls.Length; i++) {
						uint w = reader.ReadUInt16 ();
						m_walls [i] = w << 16 | w;
					}

					for (int i = 0; i < m_floors.Length; i++) {
						uint f = reader.ReadUInt16 ();
						m_floors [i] = f << 16 | f;
					}
				} else {
					for (int i = 0; i < m_walls.Length; i++) {
						m_walls[i] = reader.ReadUInt32();
					}

					for (int i = 0; i < m_floors.Length; i++) {
						m_floors[i] = reader.ReadUInt32();
					}
				}

                // Spawn cell coordinates are single bytes, so maps are at most 255 cells wide or
                // deep.
                int px = reader.ReadByte();
                int pz = reader.ReadByte();
                m_playerSpawnPoint = new Vector2(px + 0.5f, pz + 0.5f);
                m_playerSpawnAngle = reader.ReadSingle();

                // Enemies
                byte enemyCount = reader.ReadByte();
				for (int i = 0; i < enemyCount; i++) {
                    byte ex = reader.ReadByte();
                    byte ez = reader.ReadByte();
					// Version 0 entries carry no type byte, so every such enemy becomes Enemy1.
					ObjectType type = ObjectType.Enemy1;
					if (version > 0) {
						type = (ObjectType)reader.ReadByte();
					}
                    _spawnObject(type, ex, ez);
                }
                
                // Textures
                texture = reader.ReadString();

				// Version 0 files also list decorations; each entry is read only to move the
				// stream past it, and nothing is spawned.
				if (version == 0) {
					
					// Props
					byte decorationCount = reader.ReadByte ();
					for (int i = 0; i < decorationCount; i++) {
						byte dx = reader.ReadByte ();
						byte dz = reader.ReadByte ();
						string decorationName = reader.ReadString ();
					}
				}

                // Player exit
                int exitPointX = reader.ReadByte();
                int exitPointY = reader.ReadByte();
                // The exit both records its position and spawns the PropGlowExit prop at the same
                // cell.
                m_exitPoint = new Vector2(exitPointX + 0.5f, exitPointY + 0.5f);
                _spawnObject(ObjectType.PropGlowExit, exitPointX, exitPointY);
                
            }
            catch (Exception)
            {
            }
            // Reached after both a full read and a failed one, so the stream is closed in either
            // case.
            fs.Close();
            
            int textureSizeCode = 0;
            int tiles = Math.Max(m_width, m_depth);
            while (1 << textureSizeCode < tiles)
                textureSizeCode++;

            // Mirrors _updateVertexBuffer: old meshes are disposed, then both layers are rebuilt
            // from the freshly loaded grids.
            if (m_vertexBufferBottom != null)
            {
                m_vertexBufferBottom.Dispose();
            }
            if (m_vertexBufferTop != null)
            {
                m_vertexBufferTop.Dispose();
            }
            m_vertexBufferBottom = _buildVertexBuffer(0);
            m_vertexBufferTop = _buildVertexBuffer(1);

            if (m_texture != null)
            {
                m_texture.Dispose();
            }
            // The previous texture is disposed before the new one is built, so only one map
            // texture is held.
            m_texture = _buildTileTexture(texture);
            
		}

		/// <summary>
		/// Draws layer 0 and then layer 1 with the shared tile texture; does nothing until load has
		/// produced both meshes and the texture.
		/// </summary>
		public void render() {

			if (m_vertexBufferBottom != null && m_vertexBufferTop != null && m_texture != null) {
										
                Renderer.Instance.FogOn = true;

				Renderer.Instance.WorldMatrix = Matrix4.Identity;
                // Scale 1 and offset 0, so the atlas coordinates built in _buildVertexBuffer are
                // used unchanged.
                Renderer.Instance.UVTransform = new Vector4(1, 1, 0, 0);
				Renderer.Instance.Graphics.SetVertexBuffer(0, m_vertexBufferBottom);
				Renderer.Instance.Graphics.SetTexture(0, m_texture);
				Renderer.Instance.Graphics.DrawArrays(DrawMode.Triangles, 0, m_vertexBufferBottom.IndexCount);

				// The texture is bound again for the second draw together with the top mesh.
				Renderer.Instance.Graphics.SetVertexBuffer(0, m_vertexBufferTop);
				Renderer.Instance.Graphics.SetTexture(0, m_texture);
				Renderer.Instance.Graphics.DrawArrays (DrawMode.Triangles, 0, m_vertexBufferTop.IndexCount);
			}
		}

		/// <summary>
		/// Moves position by travelVector, sliding along at most two walls or doors, and then
		/// undoes the whole move if the end point is not on a layer-0 floor cell. thickness keeps
		/// the mover that far from each wall line.
		/// </summary>
		public void processMovement(ref Vector2 position, Vector2 travelVector, float thickness)
		{
			Vector2 base_position = position;

			// Check for intersections with walls and cycle against wall to find if we have to readjust
			// the travel vector against walls.
			int skipWallId = -1;
			// Two passes allow one slide along a wall followed by a second correction, e.g. into a
			// corner where the slide runs into the adjoining wall.
			int iters = 2;
			for (int i = 0; i < iters; i++) {
				Ray2 ray = new Ray2 (position, travelVector);
				// The ray's direction is the whole remaining travel, so T in 0..1 means the hit
				// lies within this step.
				List<RayCastInfo> rayCastInfoList = Instance.castRayToCellWalls (ray, skipWallId, thickness);
				foreach (RayCastInfo rci in rayCastInfoList) {
					float t = rci.T;

					// Check for neg values, but don't cull out wall collisions hidden by 1-lengthed vectors
					if (t >= -2.0f * thickness / travelVector.Length () && t <= 1.0f) {
						
						// Implement slide-able walls.
						skipWallId = rci.WallID;
						// Moves to the contact line before clamping, so a negative T pulls the
						// position back out to the offset line.
						position += travelVector * t;
						t = FMath.Max (t, 0.0f);
						Vector2 remainingVel = travelVector * (1.0f - t);
						Vector2 normal = rci.Normal;
						// Normal rotated a quarter turn gives the wall direction; projecting the
						// leftover motion onto it removes the part going into the wall. Example:
						// normal (0, 1), travel (0.3, -0.2), T 0.5 leaves (0.15, -0.1), and the
						// dot with (1, 0) gives the slide (0.15, 0).
						Vector2 surfaceVector = new Vector2 (normal.Y, -normal.X);
						travelVector = Vector2.Dot (remainingVel, surfaceVector) * surfaceVector;
						// Only one wall is handled per pass; the next pass re-casts from the new
						// position with the slid vector and skips the wall just used.
						break;
					}
				}
			}
			// Applies whatever travel remains after sliding, or the full vector if nothing was
			// hit.
			position += travelVector;

			// Override collisions based on floors
			int x = (int)position.X;
			int y = (int)position.Y;
            ushort floorId = _getFloorTileId(x, y);

			// Disallow movement if we end up off grid by one-cell
			int floorValue = floorId >> 8;
			// Off-grid positions also read as 0, so stepping outside the map or onto a cell
			// without floor reverts to the position held at entry, discarding the slide as well.
			if (floorValue == 0) {
				position = base_position;
			}
		}

		/// <summary>
		/// Tests the ray against the four walls bounding the cell that contains its origin and
		/// against a door centred in that cell. Each wall is moved inwards by thickness and only
		/// tested when the ray moves towards it, so a wall is never hit from behind.
		/// </summary>
		public List<RayCastInfo> castRayToCellWalls(Ray2 ray, int skipWallID, float thickness)
		{
			List<RayCastInfo> rayCastInfoList = new List<RayCastInfo> ();
            
			// North walls
			int x = (int)ray.Origin.X;
			int z = (int)ray.Origin.Y;
			int wallID = _getWallTileId (x, z);
            // The north wall is the high byte of this cell's own record, on line z; it is offset
            // to z + thickness and faces +z.
            if (wallID >> 8 != 0 && ray.Direction.Y < -float.Epsilon && skipWallID != wallID) {
                _evaluateWallIntersection (ray, new Vector2 (x, z + thickness), new Vector2 (x + 1, z + thickness), wallID, new Vector2 (0, 1), rayCastInfoList);
            }

			// South walls
			wallID = _getWallTileId (x, z + 1);
			// The south wall is the high byte of the record one row down, on line z + 1, offset to
			// z + 1 - thickness.
			if (wallID >> 8 != 0 && ray.Direction.Y > float.Epsilon && skipWallID != wallID) {
                _evaluateWallIntersection (ray, new Vector2 (x, z + 1 - thickness), new Vector2 (x + 1, z + 1 - thickness), wallID, new Vector2 (0, -1), rayCastInfoList);
			}

			// West walls
			wallID = _getWallTileId (x , z) | 0x00ff0000;
            if ((wallID & 0xff) != 0 && ray.Direction.X < -float.Epsilon  && skipWallID != wallID) {
                _evaluateWallIntersection (ray, new Vector2 (x  + thickness, z), new Vector2 (x + thickness, z + 1), wallID, new Vector2 (1, 0), rayCastInfoList);
			}

			// East walls
			wallID = _getWallTileId (x + 1, z) | 0x00ff0000;
			if ((wallID & 0xff) != 0 && ray.Direction.X > float.Epsilon  && skipWallID != wallID) {
                _evaluateWallIntersection (ray, new Vector2 (x + 1 - thickness, z), new Vector2 (x + 1 - thickness, z + 1), wallID, new Vector2 (-1, 0), rayCastInfoList);
            }

            // Door hits are appended after wall hits, so processMovement reaches them only if no
            // wall entry qualifies first.
            List<RayCastInfo> rciListDoor = castRayToDoor(ray, skipWallID, thickness);
            if (rciListDoor.Count > 0)
            {
                rayCastInfoList.AddRange(rciListDoor);
            }

            return rayCastInfoList;
        }

        /// <summary>
        /// Treats a collision-enabled door at the centre of the ray's origin cell as a wall through
        /// that centre, offset by a slightly larger thickness towards the side the ray comes from.
        /// Doors elsewhere are ignored, so a door only blocks a mover standing in its cell.
        /// </summary>
        public List<RayCastInfo> castRayToDoor(Ray2 ray, int skipWallID, float thickness)
        {
            // The door thickness is set to be slightly larger than the wall's in order to prevent 
            // wallClipping for specific cases.
            thickness *= 1 + m_doorThicknessEpsilon;

            List<RayCastInfo> rayCastInfoList = new List<RayCastInfo>();

            // Doors are spawned at exact cell centres, which is why an exact equality test against
            // this centre finds the door of the origin cell.
            Vector2 doorSpawnPos = new Vector2(0.5f + (int)ray.Origin.X, 0.5f + (int)ray.Origin.Y);

            for(int i = 0, count = GenericObjectManager.Instance.Count; i < count; ++i)
            {
                DoorController doorController = GenericObjectManager.Instance.getGameObjectByIndex(i) as DoorController;
                if (doorController != null && doorController.CollisionEnabled && doorController.Position.Equals(doorSpawnPos))
                {
                    float x = doorController.Position.X;
                    float y = doorController.Position.Y;
                    // Orientation 0 is a segment along x through the cell centre, from the cell's
                    // left edge to its right edge; its id reuses the cell's wall record.
                    if (doorController.Orientation == 0)
                    {
                        x -= 0.5f;
                        int wallID = _getWallTileId((int)x, (int)y);

                        if (skipWallID != wallID)
                        {
                            Vector2 normal;
                            // A ray heading towards -z meets the door from the +z side, so the
                            // line moves by +thickness and the normal points to +z; any other
                            // direction, including purely along x, uses the -z side.
                            if (ray.Direction.Y < -float.Epsilon)
                            {
                                normal = new Vector2(0, 1);
                                y += thickness;
                            }
                            else
                            {
                                normal = new Vector2(0, -1);
                                y -= thickness;
                            }
                            _evaluateWallIntersection(ray, new Vector2(x, y), new Vector2(x + 1, y), wallID, normal, rayCastInfoList);
                        }
                    }
                    else
                    {
                        y -= 0.5f;
                        // Orientation 1 is a segment along z through the centre; the id gets the
                        // same 0x00ff0000 tag as west and east walls.
                        int wallID = _getWallTileId((int)x, (int)y) | 0x00ff0000;

                        if (skipWallID != wallID)
                        {
                            Vector2 normal;
                            if (ray.Direction.X < -float.Epsilon)
                            {
                                normal = new Vector2(1, 0);
                                x += thickness;
                            }
                            else
                            {
                                normal = new Vector2(-1, 0);
                                x -= thickness;
                            }
                            _evaluateWallIntersection(ray, new Vector2(x, y), new Vector2(x, y + 1), wallID, normal, rayCastInfoList);
                        }
                    }
                }
            }

            return rayCastInfoList;
        }

        /// <summary>
        /// Unlike _evaluateWallIntersection this accepts only hits within both the ray segment and
        /// the wall segment (T and s in 0..1), and records only T.
        /// </summary>
        private bool _testRayWithLineSegment(Ray2 ray, Vector2 p1, Vector2 p2, List<RayCastInfo> result)
        {
            float s;
            float t = _calculateRayWithLineSegmentIntersection(ray, p1, p2, out s);
            if (!float.IsNaN(t) && !float.IsInfinity(t) && t >= 0 && t <= 1 && s >= 0 && s <= 1)
            {
                RayCastInfo rci = new RayCastInfo();
                rci.T = t;
                result.Add(rci);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Line-of-sight walk for rays heading mostly towards -z: checks where the ray crosses this
        /// cell's north line and either reports a wall there or continues into the next cell.
        /// Returns false once the walk leaves the grid.
        /// </summary>
        private bool _testWallsN(Ray2 ray, int x, int z)
        {
            if (x < 0 || x >= m_width || z < 0 || z >= m_depth)
                return false;

            float s;
            float t = _calculateRayWithLineSegmentIntersection(ray, new Vector2(x, z), new Vector2(x + 1, z), out s);
            // The ray ends before reaching this cell's north line, so nothing further can block
            // it.
            if (t > 1)
                return false;

            // The crossing lies east of the cell, so the ray leaves through the east edge first:
            // that edge's wall or the next cell east decides. s below 0 is the same for the west
            // edge.
            if (s > 1)
            {
                int wall = _getWallTileId(x + 1, z);
                return ((wall & 0xff) != 0) || _testWallsN(ray, x + 1, z);
            }
            else if (s < 0)
            {
                int wall = _getWallTileId(x, z);
                return ((wall & 0xff) != 0) || _testWallsN(ray, x - 1, z);
            }

            // The ray leaves through the north edge: blocked if that wall exists, otherwise the
            // walk continues one row up.
            int n = _getWallTileId(x, z);
            return (n >> 8) != 0 || _testWallsN(ray, x, z - 1);
        }

        /// <summary>
        /// Same walk as _testWallsN for rays heading mostly towards +z, using the south line z + 1
        /// and the record one row down.
        /// </summary>
        private bool _testWallsS(Ray2 ray, int x, int z)
        {
            if (x < 0 || x >= m_width || z < 0 || z >= m_depth)
                return false;

            float s;
            float t = _calculateRayWithLineSegmentIntersection(ray, new Vector2(x, z + 1), new Vector2(x + 1, z + 1), out s);
            if (t > 1)
                return false;

            if (s > 1)
            {
                int wall = _getWallTileId(x + 1, z);
                return ((wall & 0xff) != 0) || _testWallsS(ray, x + 1, z);
            }
            else if (s < 0)
            {
                int wall = _getWallTileId(x, z);
                return ((wall & 0xff) != 0) || _testWallsS(ray, x - 1, z);
            }

            int n = _getWallTileId(x, z + 1);
            return (n >> 8) != 0 || _testWallsS(ray, x, z + 1);
        }

        /// <summary>
        /// Walk for rays heading mostly towards +x: the crossing of line x + 1 is tested, and s
        /// outside 0..1 means the ray leaves through the south or north edge instead.
        /// </summary>
        private bool _testWallsE(Ray2 ray, int x, int z)
        {
            if (x < 0 || x >= m_width || z < 0 || z >= m_depth)
                return false;

            float s;
            float t = _calculateRayWithLineSegmentIntersection(ray, new Vector2(x + 1, z), new Vector2(x + 1, z + 1), out s);
            if (t > 1)
                return false;

            // Above the segment's end the ray exits through the south edge, whose wall is the high
            // byte of the record one row down.
            if (s > 1)
            {
                int wall = _getWallTileId(x, z + 1);
                return (wall >> 8) != 0 || _testWallsE(ray, x, z + 1);
            }
            else if (s < 0)
            {
                int wall = _getWallTileId(x, z);
                return (wall >> 8) != 0 || _testWallsE(ray, x, z - 1);
            }

            int n = _getWallTileId(x + 1, z);
            return (n & 0xff) != 0 || _testWallsE(ray, x + 1, z);
        }

        /// <summary>
        /// Same walk as _testWallsE for rays heading mostly towards -x, using this cell's own west
        /// line x.
        /// </summary>
        private bool _testWallsW(Ray2 ray, int x, int z)
        {
            if (x < 0 || x >= m_width || z < 0 || z >= m_depth)
                return false;

            float s;
            float t = _calculateRayWithLineSegmentIntersection(ray, new Vector2(x, z), new Vector2(x, z + 1), out s);
            if (t > 1)
                return false;

            if (s > 1)
            {
                int wall = _getWallTileId(x, z + 1);
                return (wall >> 8) != 0 || _testWallsW(ray, x, z + 1);
            }
            else if (s < 0)
            {
                int wall = _getWallTileId(x, z);
                return (wall >> 8) != 0 || _testWallsW(ray, x, z - 1);
            }

            int n = _getWallTileId(x, z);
            return (n & 0xff) != 0 || _testWallsW(ray, x - 1, z);
        }

        /// <summary>
        /// Returns true when something blocks the segment from Origin to Origin + Direction.
        /// Collision-enabled doors are tested first as thin segments through their centres with no
        /// thickness, then one directional grid walk runs from the origin cell.
        /// </summary>
        public bool castRay(Ray2 ray)
        {
            List<RayCastInfo> rayCastInfoList = new List<RayCastInfo>();

            // Check for door intersections first
            int count = GenericObjectManager.Instance.Count;
            // Any door hit ends the test at once; the list only collects results and is not read.
            for (int i = 0; i < count; ++i)
            {
                DoorController doorController = GenericObjectManager.Instance.getGameObjectByIndex(i) as DoorController;
                if (doorController != null && doorController.CollisionEnabled)
                {
                    float x = doorController.Position.X;
                    float z = doorController.Position.Y;
                    if (doorController.Orientation == 0)
                    {
                        x -= 0.5f;
                        if (_testRayWithLineSegment(ray, new Vector2(x, z), new Vector2(x + 1, z), rayCastInfoList))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        z -= 0.5f;
                        if (_testRayWithLineSegment(ray, new Vector2(x, z), new Vector2(x, z + 1), rayCastInfoList))
                        {
                            return true;
                        }
                    }
                }
            }

            // Intersect with level collision geom
            int xp = (int)ray.Origin.X;
            int zp = (int)ray.Origin.Y;

            bool retval;
            // The walk follows the dominant axis; on a tie the z walks are used, e.g. direction
            // (1, -1) runs _testWallsN.
            if (Math.Abs(ray.Direction.X) > Math.Abs(ray.Direction.Y))
            {
                if (ray.Direction.X > 0)
                {
                    retval = _testWallsE(ray, xp, zp);
                }
                else
                {
                    retval = _testWallsW(ray, xp, zp);
                }
            }
            else
            {
                if (ray.Direction.Y > 0)
                {
                    retval = _testWallsS(ray, xp, zp);
                }
                else
                {
                    retval = _testWallsN(ray, xp, zp);
                }
            }

            return retval;
        }

        /// <summary>
        /// Maps 3D world coordinates to the map plane, using X and Z and ignoring height.
        /// </summary>
        public float hitTestPlayers(Vector3 position, Vector3 travelVector, out PlayerController playerController)
		{
			return hitTestPlayers (new Vector2 (position.X, position.Z), new Vector2 (travelVector.X, travelVector.Z), out playerController);
		}

		/// <summary>
		/// Returns the smallest segment parameter T in 0..1 at which the path from position along
		/// travelVector comes within a live player's radius, and that player; Single.MaxValue and
		/// null when none qualifies or the travel is zero.
		/// </summary>
		public float hitTestPlayers(Vector2 position, Vector2 travelVector, out PlayerController playerController)
		{
			float tmin = Single.MaxValue;
			playerController = null;

			float x0 = position.X;
			float z0 = position.Y;

			float xp = x0 + travelVector.X;
			float zp = z0 + travelVector.Y;

			// These deltas are the negated travel, so the formula below gives the projection of
			// the player's offset onto the travel direction, divided by the squared travel length.
			float dx = x0 - xp;
			float dz = z0 - zp;

			if (FMath.Abs (dx) > float.Epsilon || FMath.Abs (dz) > float.Epsilon) {
				for (int i = 0; i < PlayerManager.Instance.Count; i++) {
					PlayerController player = (PlayerController)PlayerManager.Instance.getGameObjectByIndex (i);

					if (player.IsAlive) {
						float x1 = player.Camera.Position2D.X;
						float z1 = player.Camera.Position2D.Y;

						// Parameter of the point on the path closest to the player. Example:
						// position (0, 0), travel (2, 0), player at (1, 0.3) gives T 0.5; the
						// closest point (1, 0) is 0.3 away.
						float t = -((x1 - x0) * dx + (z1 - z0) * dz) / (dx * dx + dz * dz);
						if (t < tmin && t >= 0 && t <= 1) {
							Vector2 q = position + travelVector * t;
							Vector2 dist = q - player.Camera.Position2D;
							float rsq = player.Radius * player.Radius;
							// Compared squared against radius squared, so no square root is taken:
							// 0.09 < 0.25 for radius 0.5 means a hit.
							if (dist.LengthSquared () < rsq) {
								tmin = t;
								playerController = player;
							}
						}
					}
				}
			}
			return tmin;
		}

		public float hitTestEnemies(Vector3 position, Vector3 travelVector, out EnemyController enemyController)
		{
			return hitTestEnemies (new Vector2 (position.X, position.Z), new Vector2 (travelVector.X, travelVector.Z), out enemyController);
		}

		/// <summary>
		/// Same closest-point test as hitTestPlayers, using enemy positions and considering only
		/// enemies with bullet collision enabled.
		/// </summary>
		public float hitTestEnemies(Vector2 position, Vector2 travelVector, out EnemyController enemyController)
		{
			float tmin = Single.MaxValue;
			enemyController = null;

			float x0 = position.X;
			float z0 = position.Y;

			float xp = x0 + travelVector.X;
			float zp = z0 + travelVector.Y;

			float dx = x0 - xp;
			float dz = z0 - zp;

			if (FMath.Abs(dx) > float.Epsilon || FMath.Abs(dz) > float.Epsilon) {

				for (int i = 0; i < EnemyManager.Instance.Count; i++) {
					EnemyController enemy = (EnemyController)EnemyManager.Instance.getGameObjectByIndex (i);

					if (enemy.BulletCollisionEnabled) {

						float x1 = enemy.Position.X;
						float z1 = enemy.Position.Y;

						float t = -((x1 - x0) * dx + (z1 - z0) * dz) / (dx * dx + dz * dz);
						if (t < tmin && t >= 0 && t <= 1) {
							Vector2 q = position + travelVector * t;
							Vector2 dist = q - enemy.Position;
							float rsq = enemy.Radius * enemy.Radius;
							if (dist.LengthSquared () < rsq) {
								tmin = t;
								enemyController = enemy;
							}
						}
					}
				}
			}
			return tmin;
		}

		public float hitTestWalls(Vector3 position, Vector3 travelVector, float thickness)
		{
			return hitTestWalls (new Vector2 (position.X, position.Z), new Vector2 (travelVector.X, travelVector.Z), thickness);
		}

		/// <summary>
		/// Returns the smallest T over all walls and doors of the origin cell, or Single.MaxValue
		/// when none faces the ray.
		/// </summary>
		public float hitTestWalls(Vector2 position, Vector2 travelVector, float thickness)
		{
			float tmin = Single.MaxValue;

			// Locate intersections with walls
			Ray2 ray = new Ray2(position, travelVector);
			// No wall is skipped here, and the T values are not range-filtered, so the result can
			// lie below 0 or above 1.
			List<RayCastInfo> rayCastInfoList = castRayToCellWalls(ray, -1, thickness);
			foreach (RayCastInfo rci in rayCastInfoList) {
				float t = rci.T;

				if (t <= tmin) {
					tmin = t;
				}
			}

			return tmin;
		}

		/// <summary>
		/// Adds a hit on the infinite line through p1 and p2 for any non-parallel ray; T and the
		/// segment position are not range-checked, leaving that to callers.
		/// </summary>
		private void _evaluateWallIntersection(Ray2 ray, Vector2 p1, Vector2 p2, int wallID, Vector2 normal, List<RayCastInfo> rayCastInfoList)
		{
			float s;
			float t = _calculateRayWithLineSegmentIntersection (ray, p1, p2, out s);
			if (!float.IsNaN(t) && !float.IsInfinity(t)) {
				RayCastInfo rci = new RayCastInfo ();
				rci.WallID = wallID;
				rci.T = t;
				rci.Normal = normal;
				rayCastInfoList.Add (rci);
			}
		}

		/// <summary>
		/// Intersects the line through Origin along Direction with the line through p1 and p2,
		/// returning the ray parameter T and giving the segment parameter in s, where 0 is p1 and 1
		/// is p2.
		/// </summary>
		private float _calculateRayWithLineSegmentIntersection(Ray2 ray, Vector2 p1, Vector2 p2, out float s)
		{
			// Cross product of the segment and the ray direction; near zero means the lines are
			// parallel.
			float det = (p2.X - p1.X) * ray.Direction.Y - (p2.Y - p1.Y) * ray.Direction.X;

			if (det > float.Epsilon || det < -float.Epsilon) {
				
				float tn = (p1.Y - ray.Origin.Y) * ray.Direction.X + (ray.Origin.X - p1.X) * ray.Direction.Y;
				s = tn / det;

				// T is recovered from the intersection point along the larger direction component
				// to avoid dividing by a tiny one. Example: origin (0.5, 0.5), direction (0, -1),
				// segment (0, 0) to (1, 0) gives s 0.5 and T 0.5.
				if (FMath.Abs (ray.Direction.X) > FMath.Abs (ray.Direction.Y)) {
					return ((p1.X + (p2.X - p1.X) * s) - ray.Origin.X) / ray.Direction.X;	
				} else {
					return ((p1.Y + (p2.Y - p1.Y) * s) - ray.Origin.Y) / ray.Direction.Y;
				}
			} else {
				// Parallel lines report NaN for T and infinity for s, which callers reject or, in
				// the wall walks, treat as leaving past the segment's end.
				s = float.PositiveInfinity;
				return float.NaN;	
			}

		}

		/// <summary>
		/// Builds the mesh for one layer: layer 0 sits between heights 0 and 1, layer 1 between 1
		/// and 2. Each wall gets a single quad facing one adjoining cell, and each cell gets a
		/// floor quad and a ceiling quad.
		/// </summary>
		private VertexBuffer _buildVertexBuffer(int layer)
		{
			// Generate VertexBuffer that contains the visual geometry for level.
			float margin = 9.765625e-05f;

			VertexBuffer vertexBuffer;
            List<Vector3> vertices = new List<Vector3>();
			List<Vector2> texcoords = new List<Vector2> ();
            List<ushort> indices = new List<ushort>();

            // Build wall mesh
            int tilesInTextureX = 16;
            // The atlas is 16 by 16 tiles; each tile's UV rectangle is shrunk by margin on every
            // side so nearest sampling stays inside the tile.
            float du = 1.0f / tilesInTextureX;
            int tilesInTextureY = 16;
            float dv = 1.0f / tilesInTextureY;
            for (int z = 0; z < Depth + 1; z++) {
                for (int x = 0; x < Width + 1; x++) {

                    // North/south
                    uint tile = m_walls[z * (Width + 1) + x];
                    // Picks the low half of the record for layer 0 and the high half for layer 1.
                    ushort tileData = (layer == 0) ? (ushort)tile : (ushort)(tile >> 16);

                    int id = tileData >> 8;
                    
                    if (id != 0) {
                        id--;
                        // Example: a stored byte of 18 becomes index 17, column 1 and row 1, so tu
                        // and tv both start at 0.0625 plus margin.
                        float tu = id % tilesInTextureX * du + margin;
                        float tv = id / tilesInTextureY * dv + margin;

                        bool validQuad = false;

                        // The wall on line z faces the cell below it in z if that cell is drawn in
                        // this layer, otherwise the cell above; walls with neither neighbour drawn
                        // produce no geometry.
                        if (z < Depth && _queryRenderWall(x, z, layer)) {
							validQuad = true;
							vertices.Add (new Vector3 (x + 1, 1 + layer, z));
							texcoords.Add (new Vector2 (tu + du - 2.0f * margin, tv + 0.0f));
							vertices.Add (new Vector3 (x, 1 + layer, z));
							texcoords.Add (new Vector2 (tu + 0.0f, tv + 0.0f));
							vertices.Add (new Vector3 (x + 1, layer, z));
							texcoords.Add (new Vector2 (tu + du - 2.0f * margin, tv + dv - 2.0f * margin));
							vertices.Add (new Vector3 (x, layer, z));
							texcoords.Add (new Vector2 (tu + 0.0f, tv + dv - 2.0f * margin));
                        }
                        else if (z > 0 && _queryRenderWall(x, z - 1, layer)) {
							// Reversed vertex order turns the quad to face the cell on the other
							// side.
							validQuad = true;
							vertices.Add (new Vector3 (x, 1 + layer, z));
							texcoords.Add (new Vector2 (tu + 0.0f, tv + 0.0f));
							vertices.Add (new Vector3 (x + 1, 1 + layer, z));
							texcoords.Add (new Vector2 (tu + du - 2.0f * margin, tv + 0.0f));
							vertices.Add (new Vector3 (x, layer, z));
							texcoords.Add (new Vector2 (tu + 0.0f, tv + dv - 2.0f * margin));
							vertices.Add (new Vector3 (x + 1, layer, z));
							texcoords.Add (new Vector2 (tu + du - 2.0f * margin, tv + dv - 2.0f * margin));
                        }

						if (validQuad) {
							// Two triangles per quad, (n, n+1, n+2) and (n+3, n+2, n+1), so both
							// share the same winding.
							int n = vertices.Count - 4;

							indices.Add ((ushort)(n));
							indices.Add ((ushort)(n + 1));
							indices.Add ((ushort)(n + 2));

							indices.Add ((ushort)(n + 3));
							indices.Add ((ushort)(n + 2));
							indices.Add ((ushort)(n + 1));
						}

                    }

                    // West/east
                    id = tileData & 0xff;
                    
                    // Walls on line x follow the same rule, choosing between the cell to the right
                    // and the cell to the left.
                    if (id != 0) {
                        id--;
                        float tu = id % tilesInTextureX * du + margin;
                        float tv = id / tilesInTextureY * dv + margin;

						bool validQuad = false;

                        if (x < Width && _queryRenderWall(x, z, layer)) {
							validQuad = true;
							vertices.Add (new Vector3 (x, 1 + layer, z));
							texcoords.Add (new Vector2 (tu + du - 2.0f * margin, tv + 0.0f));
							vertices.Add (new Vector3 (x, 1 + layer, z + 1));
							texcoords.Add (new Vector2 (tu + 0.0f, tv + 0.0f));
							vertices.Add (new Vector3 (x, layer, z));
							texcoords.Add (new Vector2 (tu + du - 2.0f * margin, tv + dv - 2.0f * margin));
							vertices.Add (new Vector3 (x, layer, z + 1));
							texcoords.Add (new Vector2 (tu + 0.0f, tv + dv - 2.0f * margin));
                        }
                        else if (x > 0 && _queryRenderWall(x - 1, z, layer)) {
							validQuad = true;
							vertices.Add (new Vector3 (x, 1 + layer, z + 1));
							texcoords.Add (new Vector2 (tu + 0.0f, tv + 0.0f));
							vertices.Add (new Vector3 (x, 1 + layer, z));
							texcoords.Add (new Vector2 (tu + du - 2.0f * margin, tv + 0.0f));
							vertices.Add (new Vector3 (x, layer, z + 1));
							texcoords.Add (new Vector2 (tu + 0.0f, tv + dv - 2.0f * margin));
							vertices.Add (new Vector3 (x, layer, z));
							texcoords.Add (new Vector2 (tu + du - 2.0f * margin, tv + dv - 2.0f * margin));
                        }

						if (validQuad) {
							int n = vertices.Count - 4;

							indices.Add ((ushort)(n));
							indices.Add ((ushort)(n + 1));
							indices.Add ((ushort)(n + 2));

							indices.Add ((ushort)(n + 3));
							indices.Add ((ushort)(n + 2));
							indices.Add ((ushort)(n + 1));
						}
                    }
                }
            }

            // Build floor mesh
            for (int z = 0; z < Depth; z++) {
                for (int x = 0; x < Width; x++) {
                    // Starts from the layer-0 cell data in both passes; the layer-1 half is only
                    // read in the cases below.
                    ushort tile = _getFloorTileId(x, z);
                    
                    int id = tile >> 8;
                    bool floorOnly = false;
                    if (id != 0 && layer == 0)
                    {
                        // A layer-0 floor with an empty layer-1 half is a single-storey cell,
                        // which also gets its layer-0 ceiling at height 1.
                        floorOnly = m_floors[z * Width + x] >> 16 == 0;
                    }
                    else if (id == 0 && layer == 1)
                    {
                        // In the layer-1 pass, a cell without a layer-0 floor switches to its
                        // layer-1 data, so its ceiling byte comes from there.
                        tile = (ushort)(m_floors[z * Width + x] >> 16);
                        id = tile >> 8;
                    }

                    // Floor quads are only emitted in the layer-0 pass, at height 0.
                    if (id != 0 && layer == 0) {
                        id--;
                        float tu = id % tilesInTextureX * du + margin;
                        float tv = id / tilesInTextureY * dv + margin;

						vertices.Add (new Vector3 (x + 1, layer, z));
						texcoords.Add (new Vector2 (tu + du - 2.0f * margin, tv + 0.0f));
						vertices.Add (new Vector3 (x, layer, z));
						texcoords.Add (new Vector2 (tu + 0.0f, tv + 0.0f));
						vertices.Add (new Vector3 (x + 1, layer, z + 1));
						texcoords.Add (new Vector2 (tu + du - 2.0f * margin, tv + dv - 2.0f * margin));
						vertices.Add (new Vector3 (x, layer, z + 1));
						texcoords.Add (new Vector2 (tu + 0.0f, tv + dv - 2.0f * margin));

						int j = vertices.Count - 4;

						indices.Add ((ushort)(j));
						indices.Add ((ushort)(j + 1));
						indices.Add ((ushort)(j + 2));

						indices.Add ((ushort)(j + 3));
						indices.Add ((ushort)(j + 2));
						indices.Add ((ushort)(j + 1));
                    }

                    id = tile & 0xff;
                    // The ceiling is emitted at height 1 + layer. In the layer-1 pass its byte
                    // comes from the layer-0 data when a layer-0 floor exists, otherwise from the
                    // layer-1 data.
                    if (id != 0 && (layer == 1 || floorOnly))
                    {
                        id--;
                        float tu = id % tilesInTextureX * du + margin;
                        float tv = id / tilesInTextureY * dv + margin;
						// Vertices are listed in mirrored z order compared with the floor, so the
						// ceiling triangles face the opposite way.
						vertices.Add (new Vector3 (x + 1, 1 + layer, z + 1));
						texcoords.Add (new Vector2 (tu + du - 2.0f * margin, tv + 0.0f));
						vertices.Add (new Vector3 (x, 1 + layer, z + 1));
						texcoords.Add (new Vector2 (tu + 0.0f, tv + 0.0f));
						vertices.Add (new Vector3 (x + 1, 1 + layer, z));
						texcoords.Add (new Vector2 (tu + du - 2.0f * margin, tv + dv - 2.0f * margin));
						vertices.Add (new Vector3 (x, 1 + layer, z));
						texcoords.Add (new Vector2 (tu + 0.0f, tv + dv - 2.0f * margin));

						int j = vertices.Count - 4;

						indices.Add ((ushort)(j));
						indices.Add ((ushort)(j + 1));
						indices.Add ((ushort)(j + 2));

						indices.Add ((ushort)(j + 3));
						indices.Add ((ushort)(j + 2));
						indices.Add ((ushort)(j + 1));
                    }
                }
            }

			// Positions in stream 0 as three floats and atlas coordinates in stream 1 as two
			// floats, matching the two lists built above.
			vertexBuffer = new VertexBuffer(vertices.Count, indices.Count, VertexFormat.Float3, VertexFormat.Float2);
			// Data is only uploaded for non-empty lists, so a map with no visible geometry yields
			// an empty buffer.
			if (vertices.Count > 0) {
				vertexBuffer.SetVertices (0, vertices.ToArray ());
			}
			if (texcoords.Count > 0) {
				vertexBuffer.SetVertices (1, texcoords.ToArray ());
			}
			if (indices.Count > 0) {
				vertexBuffer.SetIndices (indices.ToArray ());
			}

			return vertexBuffer;
		}

		/// <summary>
		/// Decides whether a cell counts as drawn in a layer for placing wall faces: layer 0 uses
		/// the bounds-checked layer-0 floor data, layer 1 the layer-1 half of the same cell.
		/// </summary>
		private bool _queryRenderWall(int x, int z, int layer)
		{
			if (layer == 0) {
				// Either a floor or a ceiling byte makes the cell count as drawn.
				return _getFloorTileId (x, z) != 0;
			} else {
				if (x < 0 || x >= m_width || z < 0 || z >= m_depth) {
					return false;
				}
				// Checked against the high half directly, since _getFloorTileId only returns layer
				// 0.
				return (m_floors [z * Width + x] >> 16) != 0;
			}
		}

		/// <summary>
		/// The map's texture string is resolved through LocaleManager before forming the path, so
		/// the file name is the looked-up value.
		/// </summary>
		private Texture2D _buildTileTexture(string name)
		{
			Texture2D texture = new Texture2D("/Application/Resources/Textures/" + LocaleManager.Instance.getStringById(name) + ".png", false);
			// Nearest filtering with edge clamping keeps atlas tiles from blending with their
			// neighbours.
			texture.SetFilter (TextureFilterMode.Nearest);
			texture.SetWrap (TextureWrapMode.ClampToEdge);
			return texture;
		}

		/// <summary>
		/// Returns the layer-0 half of a wall record; corners run from 0 to Width and 0 to Depth
		/// inclusive, and anything outside reads as 0, meaning no wall.
		/// </summary>
		private ushort _getWallTileId(int x, int z)
		{
			if (x >= 0 && x <= m_width && z >= 0 && z <= m_depth) {

				return (ushort)m_walls[z*(Width+1) + x];

			} else {
				return 0;
			}
		}

        /// <summary>
        /// Returns the layer-0 half of a cell record for cells 0 to Width-1 and 0 to Depth-1;
        /// off-grid reads as 0, which movement treats as no floor.
        /// </summary>
        private ushort _getFloorTileId(int x, int z)
		{
			// Determines the binary value set in the floor tile
			if (x >= 0 && x < m_width && z >= 0 && z < m_depth) {

                return (ushort)m_floors[z * Width + x];
			
			} else {
				return 0;
			}
		}

		/// <summary>
		/// True when the cell's layer-0 data is non-zero, which includes cells with only a ceiling
		/// byte set.
		/// </summary>
		public bool IsFloorTile(int x, int z)
		{
			return _getFloorTileId(x, z) > 0;
		}
	}

}
