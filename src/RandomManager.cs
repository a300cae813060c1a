using System;

namespace ActionCommander
{
	public class RandomManager
	{
		private static RandomManager ms_instance;

		private Random m_random = new Random();

		public static RandomManager Instance
		{
			get { return ms_instance; }
		}

		public RandomManager()
		{
			ms_instance = this;
		}

		/// <summary>
		/// From min up to but excluding max, so the result can index an array of length max.
		/// </summary>
		public int getValue(int min, int max)
		{
			return m_random.Next(min, max);
		}

		/// <summary>
		/// From 0 up to but excluding 1.
		/// </summary>
		public float getValue()
		{
			return (float)m_random.NextDouble();
		}
	}
}
