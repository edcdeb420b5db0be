using System;

namespace RagsLib.Objects
{
	/// <summary>
	/// One way out of a room. DestinationRoom holds the UniqueID of the room it leads to as a
	/// string, or "" when it leads nowhere.
	/// </summary>
	[Serializable]
	public class Exit
	{
		/// <summary>
		/// Directions of travel. None means "no direction"; Unknown is another spelling of None.
		/// </summary>
		public enum Directions
		{
			None,
			North,
			South,
			East,
			West,
			Northeast,
			Northwest,
			Southeast,
			Southwest,
			Up,
			Down,
			In,
			Out,
			Unknown = None
		}

		public Directions Direction;
		public bool bActive;
		public string DestinationRoom = "";
		public string PortalObjectName = "<None>";
	}
}
