/*
 * Places a watercooler prop at a spawn position, drawn at 0.7 scale.
 */
namespace ActionCommander
{

    public class WatercoolerController : PropController
    {
        public WatercoolerController(Sce.PlayStation.Core.Vector2 spawnPosition)
            : base(spawnPosition, "Watercooler" )
        {
            m_scale = 0.7f;
        }
    }
}
