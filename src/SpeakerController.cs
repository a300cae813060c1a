/*
 * Places a speaker prop at a spawn position, enlarged to 1.6 scale.
 */
namespace ActionCommander
{

    public class SpeakerController : PropController
    {
        public SpeakerController(Sce.PlayStation.Core.Vector2 spawnPosition)
            : base(spawnPosition, "Speaker" )
        {
            m_scale = 1.6f;
        }
    }
}
