/*
 * Places a cabinet prop at a spawn position, drawn at 0.7 scale.
 */
namespace ActionCommander
{

    public class CabinetController : PropController
    {
        public CabinetController(Sce.PlayStation.Core.Vector2 spawnPosition)
            : base(spawnPosition, "Cabinet" )
        {
            m_scale = 0.7f;
        }
    }
}
