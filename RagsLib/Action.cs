using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace RagsLib
{
	/// <summary>
	/// Something the player can do to a room, object, character or the player, or an event
	/// ("&lt;&lt;On Player Enter&gt;&gt;" and other names starting with "&lt;&lt;", which menus hide).
	/// </summary>
	[Serializable]
	public class Action
	{
		/// <summary>
		/// What extra input the action asks for before it runs.
		/// </summary>
		public enum ActionInputType
		{
			None,
			/// <summary>Free text typed by the player.</summary>
			Text,
			/// <summary>One of the action's CustomChoices.</summary>
			CustomChoice,
			/// <summary>An object the player carries.</summary>
			Inventory,
			/// <summary>A visible object: carried, in the room, or held by a character here.</summary>
			VisibleObject,
			/// <summary>A character in the room.</summary>
			VisibleCharacter,
			/// <summary>A visible object or a character.</summary>
			VisibleObjectInventory,
			/// <summary>A command typed by the player (compared by the CommandIs condition).</summary>
			PlayerCommand
		}

		public string name = "";
		/// <summary>Name of the action this one is nested under in menus; "None" = top level.</summary>
		public string actionparent = "None";
		/// <summary>Menu caption used instead of name when not "" (goes through text replacement).</summary>
		public string overridename = "";
		public string CustomChoiceTitle = "";
		public bool bActive = true;
		public bool bConditionFailOnFirst = true;
		public ActionInputType InputType = ActionInputType.None;
		public List<Condition> Conditions = new List<Condition>();
		/// <summary>Commands (Command) and nested conditions (Condition) run when the conditions pass.</summary>
		public ArrayList PassCommands = new ArrayList();
		/// <summary>Commands and nested conditions run when the conditions fail.</summary>
		public ArrayList FailCommands = new ArrayList();
		public List<string> CustomChoices = new List<string>();
		public EnhInputData EnhInputData = new EnhInputData();
	}

	/// <summary>
	/// How an input prompt is shown: as a dialog, or as choices drawn over the main picture
	/// (bUseEnhancedGraphics). One instance may be shared by an action and the picture showing
	/// its choices.
	/// </summary>
	[Serializable]
	public class EnhInputData
	{
		public bool bUseEnhancedGraphics;
		public bool bAllowCancel = true;
		/// <summary>Picture to show while asking; "" or "No Change" keeps the current one.</summary>
		public string NewImage = "";
		/// <summary>Font of the drawn choices (the prompt is drawn 2 points larger).</summary>
		public Font TextFont = DefaultTextFont;

		/// <summary>One shared font for every prompt that sets none, so each action does not make its own.</summary>
		private static readonly Font DefaultTextFont = new Font(FontFamily.GenericSansSerif, 10f);
		/// <summary>Colour behind each drawn choice; ARGB 0 means "not set".</summary>
		public Color BackgroundColor;
		/// <summary>Colour of the drawn choice text; ARGB 0 means "not set".</summary>
		public Color TextColor;
	}
}
