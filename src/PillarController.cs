/*
 * Places a pillar prop at a spawn position and keeps the scale the base class sets.
 */
namespace ActionCommander
{

    public class PillarController : PropController
    {
        public PillarController(Sce.PlayStation.Core.Vector2 spawnPosition)
            : base(spawnPosition, "Pillar" )
        {

        }
    }
}
