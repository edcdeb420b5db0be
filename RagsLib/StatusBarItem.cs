using System;

namespace RagsLib
{
	/// <summary>One panel of the status bar. Text goes through text replacement before it is shown.</summary>
	[Serializable]
	public class StatusBarItem
	{
		public string Name = "";
		public string Text = "";
		/// <summary>Width in pixels; 0 sizes the panel to its text.</summary>
		public int Width;
		public bool bVisisble = true;

		/// <summary>Copies the state a saved game holds for this item.</summary>
		public void UpdateFromSave(StatusBarItem saved)
		{
			Text = saved.Text;
			Width = saved.Width;
			bVisisble = saved.bVisisble;
		}
	}
}
