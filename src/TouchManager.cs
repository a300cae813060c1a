/*
 * Stores one snapshot of touch data for device 0 per update, so all readers in a frame see the
 * same list.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;

namespace ActionCommander
{
	public class TouchManager
	{
		private static TouchManager ms_instance;
		private List<TouchData> m_touchDataList;
		
		public static TouchManager Instance
		{
			get { return ms_instance; }
		}
		
		public List<TouchData> TouchDataList
		{
			get
			{
				return m_touchDataList;
			}
		}
		
		public TouchManager()
		{
			ms_instance = this;
		}
		
		public void update()
		{
			m_touchDataList = Touch.GetData(0);
		}
		
		public void clear()
		{
			// The list is null until update has run once.
			m_touchDataList.Clear();
		}
	}
}
