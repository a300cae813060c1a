/*
 * Places a trashcan prop at a spawn position, drawn at half scale.
 */
namespace ActionCommander
{

    public class TrashcanController : PropController
    {
        public TrashcanController(Sce.PlayStation.Core.Vector2 spawnPosition)
            : base(spawnPosition, "Trashcan")
        {
            m_scale = 0.5f;
        }
    }
}
