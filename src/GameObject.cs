/*
 * Declares shared game types: the update and render contract that objects implement, the list of
 * object kinds, and per-weapon data bundled in one struct.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;


namespace ActionCommander
{
    /// <summary>
    /// Each object exposes one update step that takes the elapsed time, plus one render call.
    /// </summary>
    public interface IGameObject
    {
        void update(float deltaTime);
        void render();
    }

    public enum ObjectType
    {
        None,
        Health,
        Enemy1,
        Enemy2,
        Enemy3,
        Enemy4,
        Enemy5,
        Enemy6,
        Enemy7,
        Enemy8,
        Key1,
        Key2,
        Key3, 
        Key4,
        DoorLocked1,
        DoorLocked2,
        DoorLocked3,
        DoorLocked4,
        DoorGeneric,
        Gate,
        PropFire,
        Start,
        Exit,
        Boss1,
        Boss2,
        Boss3,
        Boss4,
        PropEgg,
        PropTrashcan,
        PropPilar,
        PropSpeakers,
        PropRod,
        PropWatercooler,
        PropPlant,
        PropTrashbin,
        PropSolvono,
        PropCabinet,
        PropPilon,
        PropGlowStart,
        PropGlowExit
    }

    /// <summary>
    /// This is a value type, so assigning or passing it copies every field, though HudTexture still
    /// refers to the same texture.
    /// </summary>
    public struct WeaponInfo
    {
        public int HitPoints;
        public int BlibsToNextLevel;
        public Texture2D HudTexture;
        public string SoundName;
        public int FrameCount;
        public float ScoreMulitplier;
        public Vector3 Offset;
    }
}
