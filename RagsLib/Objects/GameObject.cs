using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace RagsLib.Objects
{
	/// <summary>
	/// An object (item) of the game. Where it is: locationtype, and in locationname the room's
	/// UniqueID (InLocation), the container's UniqueIdentifier (InObject) or the character's
	/// Charname (InCharacter) as a string.
	/// </summary>
	[Serializable]
	public class GameObject
	{
		/// <summary>
		/// Where an object is.
		/// </summary>
		public enum LocationType
		{
			/// <summary>Nowhere.</summary>
			InVoid,
			/// <summary>Carried by the player.</summary>
			InPlayer,
			/// <summary>In a room.</summary>
			InLocation,
			/// <summary>Inside another object.</summary>
			InObject,
			/// <summary>Held by a character.</summary>
			InCharacter
		}

		/// <summary>The loaded game (set by the program after each load).</summary>
		public static Game TheGame;

		public Guid UniqueIdentifier = Guid.NewGuid();
		public string name = "";
		/// <summary>Display name; when not "" it is shown instead of name.</summary>
		public string sdesc = "";
		public string description = "";
		/// <summary>Article shown before the name in "You can see ..." lines, e.g. "a".</summary>
		public string preposition = "";
		/// <summary>Name of the item group the object belongs to.</summary>
		public string GroupName = "";
		public LocationType locationtype = LocationType.InVoid;
		public string locationname = "";
		public double dWeight;
		public bool bVisible = true;
		public bool bImportant;
		public bool bCarryable;
		public bool bContainer;
		public bool bOpenable;
		public bool bOpen;
		public bool bLocked;
		public bool bWorn;
		public bool bRead;
		public bool bEnterFirstTime = true;
		public bool bLeaveFirstTime = true;
		/// <summary>"zone:level" entries; wearing is blocked by a worn item of the same zone and an equal or higher level.</summary>
		public List<string> LayeredZoneLevels = new List<string>();
		public ArrayList Actions = new ArrayList();
		public List<CustomProperty> CustomProperties = new List<CustomProperty>();

		/// <summary>The object's action with this name, or null.</summary>
		public Action GetActionByName(string name)
		{
			return Game.FindAction(Actions, name);
		}

		/// <summary>The name alone: sdesc when set, otherwise name.</summary>
		public string GetDisplayStringNameOnly()
		{
			return string.IsNullOrEmpty(sdesc) ? name : sdesc;
		}

		/// <summary>The name with its article, e.g. "a lamp", for listings.</summary>
		public string GetDisplayString()
		{
			if (string.IsNullOrEmpty(preposition))
			{
				return GetDisplayStringNameOnly();
			}
			return preposition + " " + GetDisplayStringNameOnly();
		}

		/// <summary>The caption of a picture choice.</summary>
		public string GetDisplayName()
		{
			return GetDisplayStringNameOnly();
		}

		/// <summary>
		/// The text shown when the object is examined: its description, then, for a container
		/// that is open or cannot be closed, the visible objects inside it.
		/// </summary>
		public string Display(ref ArrayList objectList)
		{
			string desc = description ?? "";
			if (TheGame != null)
			{
				desc = TheGame.PerformTextReplacements(description, this, "");
			}
			StringBuilder text = new StringBuilder(desc);
			if (!desc.EndsWith("\r\n"))
			{
				text.Append("\r\n");
			}
			if (bContainer && (bOpen || !bOpenable))
			{
				string id = UniqueIdentifier.ToString();
				bool first = true;
				foreach (object o in objectList)
				{
					GameObject inner = o as GameObject;
					if (inner == null || !inner.bVisible || inner.locationtype != LocationType.InObject || inner.locationname != id)
					{
						continue;
					}
					if (first)
					{
						text.Append("Inside " + GetDisplayStringNameOnly() + " you see:\r\n");
						first = false;
					}
					text.Append(inner.GetDisplayString() + "\r\n");
				}
			}
			return text.ToString();
		}

		/// <summary>Copies the state a saved game holds for this object.</summary>
		public void UpdateFromSave(GameObject saved)
		{
			sdesc = saved.sdesc;
			description = saved.description;
			locationtype = saved.locationtype;
			locationname = saved.locationname;
			bVisible = saved.bVisible;
			bOpen = saved.bOpen;
			bLocked = saved.bLocked;
			bWorn = saved.bWorn;
			bRead = saved.bRead;
			bEnterFirstTime = saved.bEnterFirstTime;
			bLeaveFirstTime = saved.bLeaveFirstTime;
			Game.CopyActionState(Actions, saved.Actions);
			Game.CopyPropertyValues(CustomProperties, saved.CustomProperties);
		}

		/// <summary>The caption in lists: the name, with " (worn)" for a worn object.</summary>
		public override string ToString()
		{
			return GetDisplayStringNameOnly() + (bWorn ? " (worn)" : "");
		}
	}
}
