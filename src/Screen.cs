/*
 * Base for UI screens, with enter, leave, update and render hooks and a dark-plane flag defaulting
 * to true.
 */
using Sce.PlayStation.Core;

namespace ActionCommander
{
  public abstract class Screen
  {
    protected bool m_darkPlane = true;
    public bool DarkPlane
    {
      get { return m_darkPlane; }
    }

    public abstract void onEnter();
    public abstract void onLeave();
    public abstract void update(float deltaTime);
    public abstract void render();
  }
}
