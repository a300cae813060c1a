/*
 * Places a trashbin prop at a spawn position, drawn at 0.7 scale.
 */
namespace ActionCommander
{

    public class TrashbinController : PropController
    {
        public TrashbinController(Sce.PlayStation.Core.Vector2 spawnPosition)
            : base(spawnPosition, "Trashbin" )
        {
            m_scale = 0.7f;
        }
    }
}
