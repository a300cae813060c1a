using System.Diagnostics;

namespace ActionCommander
{
	/// <summary>
	/// Measures the real time between ticks; a delta longer than MaxDeltaTime is cut to it.
	/// </summary>
	public class Clock
	{
		private Stopwatch m_stopwatch = Stopwatch.StartNew();
		private double m_lastTime = 0.0;
		private float m_deltaTime = 0.0f;
		private float m_maxDeltaTime = float.MaxValue;

		public float MaxDeltaTime
		{
			get { return m_maxDeltaTime; }
			set { m_maxDeltaTime = value; }
		}

		public float DeltaTime
		{
			get { return m_deltaTime; }
		}

		/// <summary>
		/// The first tick measures from the clock's construction.
		/// </summary>
		public void tick()
		{
			double time = m_stopwatch.Elapsed.TotalSeconds;
			m_deltaTime = System.Math.Min((float)(time - m_lastTime), m_maxDeltaTime);
			m_lastTime = time;
		}
	}
}
