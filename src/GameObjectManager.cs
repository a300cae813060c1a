/*
 * Holds game objects and defers membership changes: register and unregister only queue objects.
 * update merges the new ones, skipping duplicates, then updates every member, then removes the
 * unregistered ones. Objects can therefore register or unregister others during their own update
 * without altering the list being enumerated.
 */
using System;
using System.Collections.Generic;

namespace ActionCommander
{
	public class GameObjectManager
	{
		private List<IGameObject> m_gameObjects = new List<IGameObject>();

		private List<IGameObject> m_registeredGameObjects = new List<IGameObject>();
		private List<IGameObject> m_unregisteredGameObjects = new List<IGameObject>();

		public int Count { get { return m_gameObjects.Count; } }

		/// <summary>
		/// Indexes out of range return null; objects still queued by register are neither counted
		/// nor reachable here.
		/// </summary>
		public IGameObject getGameObjectByIndex(int index)
		{
			if (index >= 0 && index < Count)
			{
				return m_gameObjects[index];
			}
			else
			{
				return null;
			}
		}

		public virtual void register(IGameObject gameObject)
		{
			m_registeredGameObjects.Add(gameObject);
		}

		public virtual void unregister(IGameObject gameObject)
		{
			m_unregisteredGameObjects.Add(gameObject);
		}

		public virtual void clear()
		{
			m_gameObjects.Clear();
			m_registeredGameObjects.Clear();
			m_unregisteredGameObjects.Clear();
		}

		public void update(float deltaTime)
		{
			foreach (IGameObject go in m_registeredGameObjects)
			{
				if (m_gameObjects.Contains(go) == false)
				{
					m_gameObjects.Add(go);
				}
			}

			m_registeredGameObjects.Clear();

			// Objects registered during this loop are merged on the next update, while ones
			// unregistered during it are removed at the end of this one.
			foreach (IGameObject go in m_gameObjects)
			{
				go.update(deltaTime);
			}

			foreach (IGameObject go in m_unregisteredGameObjects)
			{
				if (m_gameObjects.Contains(go) == true)
				{
					m_gameObjects.Remove(go);
				}
			}

			m_unregisteredGameObjects.Clear();
		}

		public void render()
		{
			foreach (IGameObject go in m_gameObjects)
			{
				go.render();
			}
		}
	}
}
