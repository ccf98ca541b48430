/*
 * Records a highlight at a time over a start to end range, with field-by-field copying.
 */
using System;

namespace Xml
{
	[System.Serializable]
	public class TextHighlight 
	{
		public float time = 0;
		public int start = 0;
		public int end = 0;

		public void Copy (TextHighlight aSource)
		{
			this.time = aSource.time;
			this.start = aSource.start;
			this.end = aSource.end;
		}	
	}
}
