using System;
using System.Collections;
using System.Collections.Generic;

namespace RagsLib
{
	/// <summary>
	/// The changing state of a game, as written to a save file: the lists of the loaded Game and
	/// its player, the library version and the path of the game file the save belongs to.
	/// </summary>
	[Serializable]
	public class SaveData
	{
		public string versionnumber = "";
		public string originalfilename = "";
		public ArrayList CharacterList = new ArrayList();
		public ArrayList ObjectList = new ArrayList();
		public List<Room> RoomList = new List<Room>();
		public Player ThePlayer;
		public List<GameVariable> VariableList = new List<GameVariable>();
		public List<Timer> TimerList = new List<Timer>();
		public List<StatusBarItem> StatusBarList = new List<StatusBarItem>();
	}
}
