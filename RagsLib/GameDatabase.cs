/*
 * Loads a game from a SQL Server Compact database into this Game. The constructor reads one table
 * at a time, parents before children, and uses local dictionaries keyed by Guid, name or row ID to
 * attach each row to its owner. The order is rooms before exits; items, characters, timers and
 * variables before properties and actions; actions before conditions and commands; and conditions
 * before checks and input settings. A row whose owner is unknown makes a dictionary lookup throw,
 * which ends the load. Small helpers turn database nulls into "", false, 0, the first enum value
 * or a fallback font.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Globalization;
using System.Linq;
using RagsLib.Objects;

namespace RagsLib
{
	/// <summary>
	/// The game database: loading a Game from its file (tables in Schema.sql) and the one open
	/// connection the program's group queries use.
	/// </summary>
	public partial class Game
	{
		/// <summary>Path of the game database; the program sets it before GetDBConnection and new Game.</summary>
		public static string DBName = "";
		/// <summary>True once new Game has finished loading (the program waits for it).</summary>
		public static bool bDoneWithWaitDlg;

		/// <summary>
		/// Static, so every Game and the program's group queries share one connection.
		/// dbConnectionName records which DBName this connection was opened for.
		/// </summary>
		private static SqlCeConnection dbConnection;
		private static string dbConnectionName;

		/// <summary>
		/// The open connection to DBName, opened on the first call and kept for later queries;
		/// opened anew when DBName has changed. Throws for a file that is missing or not a database.
		/// </summary>
		public static SqlCeConnection GetDBConnection()
		{
			// A change to DBName since the last call makes the code open a new connection.
			if (dbConnection == null || dbConnectionName != DBName)
			{
				if (dbConnection != null)
				{
					// The old connection is disposed before a new one is opened, so at most one is
					// kept.
					dbConnection.Dispose();
					dbConnection = null;
				}
				SqlCeConnection connection = new SqlCeConnection("Data Source=" + DBName);
				// Open throws for a missing or invalid file. The field is assigned only after Open
				// succeeds, so after a failure it stays null and the next call tries again.
				connection.Open();
				dbConnection = connection;
				dbConnectionName = DBName;
			}
			return dbConnection;
		}

		/// <summary>
		/// Loads the whole game from the game database fileName. Throws when the file is not a
		/// game database, so the program can try its other format.
		/// </summary>
		public Game(string fileName)
		{
			// Stays false while loading and after a load that throws; it is set to true only at
			// the end.
			bDoneWithWaitDlg = false;
			// Setting DBName first makes GetDBConnection open this file, replacing the connection
			// to any other file.
			DBName = fileName;
			SqlCeConnection connection = GetDBConnection();
			// These maps exist only to resolve owners during the load. A duplicate key, such as
			// two characters with the same Charname, makes Add throw. The string maps compare
			// case-sensitively, unlike the Get...ByName lookups.
			Dictionary<Guid, Room> rooms = new Dictionary<Guid, Room>();
			Dictionary<Guid, GameObject> items = new Dictionary<Guid, GameObject>();
			Dictionary<string, Character> characters = new Dictionary<string, Character>();
			Dictionary<string, GameVariable> variables = new Dictionary<string, GameVariable>();
			Dictionary<string, Timer> timers = new Dictionary<string, Timer>();
			Dictionary<string, GamePicture> pictures = new Dictionary<string, GamePicture>();
			// Actions, conditions and commands are keyed by their database row ID.
			Dictionary<long, Action> actions = new Dictionary<long, Action>();
			Dictionary<long, Condition> conditions = new Dictionary<long, Condition>();
			Dictionary<long, Command> commands = new Dictionary<long, Command>();
			// Stays "" when GameData has no rows or an empty ObjectVersionNumber.
			string version = "";
			// The player exists before any rows are read, so properties and actions owned by
			// "Player" have an object to attach to even if the Player table is empty.
			ThePlayer = new Player();

			ReadRows(connection, "GameData", r =>
			{
				Title = Text(r, "Title");
				OpeningMessage = Text(r, "OpeningMessage");
				AuthorName = Text(r, "AuthorName");
				GameVersion = Text(r, "GameVersion");
				GameInformation = Text(r, "GameInformation");
				version = Text(r, "ObjectVersionNumber");
				// The fallback is null, so GameFont stays null when FontName is empty.
				GameFont = MakeFont(r, "FontName", "FontSize", "FontStyle", null);
				bgMusic = Text(r, "bgMusic");
				bHideMainPicDisplay = Flag(r, "bHideMainPicDisplay");
				bHidePortrait = Flag(r, "bHidePortrait");
				bUseInlineImages = Flag(r, "bUseInlineImages");
				bTurnOffNotifications = Flag(r, "bTurnOffNotifications");
				SortOrderCharacters = Named<SortOrder>(r, "SortOrderCharacters");
				SortOrderInventory = Named<SortOrder>(r, "SortOrderInventory");
				SortOrderRoomObjects = Named<SortOrder>(r, "SortOrderRoomObjects");
			});
			ReadRows(connection, "Rooms", r =>
			{
				Room room = new Room();
				room.UniqueID = new Guid(Text(r, "UniqueID"));
				room.Name = Text(r, "Name");
				room.SDesc = Text(r, "SDesc");
				room.Description = Text(r, "Description");
				room.RoomPic = Text(r, "RoomPic");
				room.LayeredRoomPic = Text(r, "LayeredRoomPic");
				room.Group = Text(r, "RoomGroup");
				room.bEnterFirstTime = Flag(r, "bEnterFirstTime");
				room.bLeaveFirstTime = Flag(r, "bLeaveFirstTime");
				// Each room gets one Exit for every direction from North to Out, in enum order.
				// Rows in the Exits table then only update exits that already exist.
				for (Exit.Directions direction = Exit.Directions.North; direction <= Exit.Directions.Out; direction++)
				{
					Exit exit = new Exit();
					exit.Direction = direction;
					room.Exits.Add(exit);
				}
				RoomList.Add(room);
				rooms.Add(room.UniqueID, room);
			});
			ReadRows(connection, "Exits", r =>
			{
				Exit.Directions direction = Named<Exit.Directions>(r, "Direction");
				// An unknown RoomID throws here. A direction outside North..Out matches no exit,
				// so Find returns null and the next line throws.
				Exit exit = rooms[new Guid(Text(r, "RoomID"))].Exits.Find(e => e.Direction == direction);
				exit.bActive = Flag(r, "bActive");
				// Older games may store a room name here; CorrectCommandAndConditions converts it
				// to a UniqueID later.
				exit.DestinationRoom = Text(r, "DestinationRoom");
				exit.PortalObjectName = Text(r, "PortalObjectName");
			});
			ReadRows(connection, "Player", r =>
			{
				ThePlayer.Name = Text(r, "Name");
				ThePlayer.Description = Text(r, "Description");
				ThePlayer.PlayerGender = Named<Player.Gender>(r, "PlayerGender");
				ThePlayer.PlayerPortrait = Text(r, "PlayerPortrait");
				ThePlayer.PlayerLayeredImage = Text(r, "PlayerLayeredImage");
				// StartingRoom must be a room that was already loaded; the player also starts in
				// it.
				ThePlayer.StartingRoom = rooms[new Guid(Text(r, "StartingRoom"))];
				ThePlayer.CurrentRoom = ThePlayer.StartingRoom;
				ThePlayer.bPromptForGender = Flag(r, "bPromptForGender");
				ThePlayer.bPromptForName = Flag(r, "bPromptForName");
				ThePlayer.bEnforceWeight = Flag(r, "bEnforceWeight");
				ThePlayer.dWeightLimit = Number(r, "dWeightLimit");
			});
			ReadRows(connection, "Items", r =>
			{
				GameObject item = new GameObject();
				item.UniqueIdentifier = new Guid(Text(r, "UniqueIdentifier"));
				item.name = Text(r, "Name");
				item.GroupName = Text(r, "GroupName");
				item.sdesc = Text(r, "sdesc");
				item.description = Text(r, "description");
				item.preposition = Text(r, "preposition");
				item.dWeight = Number(r, "dWeight");
				item.locationtype = Named<GameObject.LocationType>(r, "locationtype");
				item.locationname = Text(r, "locationname");
				item.bVisible = Flag(r, "bVisible");
				item.bImportant = Flag(r, "bImportant");
				item.bCarryable = Flag(r, "bCarryable");
				item.bContainer = Flag(r, "bContainer");
				item.bOpenable = Flag(r, "bOpenable");
				item.bOpen = Flag(r, "bOpen");
				item.bLocked = Flag(r, "bLocked");
				item.bWorn = Flag(r, "bWorn");
				item.bRead = Flag(r, "bRead");
				item.bEnterFirstTime = Flag(r, "bEnterFirstTime");
				item.bLeaveFirstTime = Flag(r, "bLeaveFirstTime");
				item.LayeredZoneLevels = Lines(r, "LayeredZoneLevels");
				ObjectList.Add(item);
				items.Add(item.UniqueIdentifier, item);
			});
			ReadRows(connection, "Characters", r =>
			{
				Character character = new Character();
				character.Charname = Text(r, "Charname");
				character.CharnameOverride = Text(r, "CharnameOverride");
				character.Description = Text(r, "Description");
				character.CurrentRoom = Text(r, "CurrentRoom");
				character.CharGender = Named<Player.Gender>(r, "CharGender");
				character.CharPortrait = Text(r, "CharPortrait");
				character.bAllowInventoryInteraction = Flag(r, "bAllowInventoryInteraction");
				character.bEnterFirstTime = Flag(r, "bEnterFirstTime");
				character.bLeaveFirstTime = Flag(r, "bLeaveFirstTime");
				CharacterList.Add(character);
				characters.Add(character.Charname, character);
			});
			ReadRows(connection, "Variables", r =>
			{
				GameVariable variable = new GameVariable();
				variable.varname = Text(r, "varname");
				variable.vartype = Named<GameVariable.VarType>(r, "vartype");
				variable.sString = Text(r, "sString");
				variable.dNumType = Number(r, "dNumType");
				// Parsed with the shared en-US format; an empty column gives DateTime.MinValue.
				variable.dtDateTime = Date(Text(r, "dtDateTime"));
				variable.dMin = Text(r, "dMin");
				variable.dMax = Text(r, "dMax");
				variable.bEnforceRestrictions = Flag(r, "bEnforceRestrictions");
				VariableList.Add(variable);
				variables.Add(variable.varname, variable);
			});
			// Values are appended in RowIndex, then ColIndex order, so their position in the list
			// comes from this sort alone.
			ReadRows(connection, "VariableArray order by RowIndex, ColIndex", r =>
			{
				GameVariable variable = variables[Text(r, "varname")];
				string value = Text(r, "Value");
				// A null ColIndex marks a one-dimensional array. Its value is converted according
				// to vartype; for example, DOUBLE_ARRAY rows "1.5" and "2" give [1.5, 2.0].
				if (r["ColIndex"] is DBNull)
				{
					if (variable.vartype == GameVariable.VarType.DOUBLE_ARRAY)
					{
						// Invariant culture makes "1.5" parse with a dot on any machine locale.
						variable.VarArray.Add(Convert.ToDouble(value, CultureInfo.InvariantCulture));
					}
					else if (variable.vartype == GameVariable.VarType.DATETIME_ARRAY)
					{
						variable.VarArray.Add(Date(value));
					}
					else
					{
						variable.VarArray.Add(value);
					}
				}
				else
				{
					// Two-dimensional: empty row lists are added until index row exists. If the
					// first row read has RowIndex 2, lists 0, 1 and 2 are created and the value
					// goes into list 2. Values stay strings whatever the vartype.
					int row = Convert.ToInt32(r["RowIndex"]);
					while (variable.VarArray.Count <= row)
					{
						variable.VarArray.Add(new ArrayList());
					}
					((ArrayList)variable.VarArray[row]).Add(value);
				}
			});
			ReadRows(connection, "Timers", r =>
			{
				Timer timer = new Timer();
				timer.Name = Text(r, "Name");
				timer.TType = Named<Timer.TimerType>(r, "TType");
				timer.Active = Flag(r, "Active");
				timer.Restart = Flag(r, "Restart");
				timer.LiveTimer = Flag(r, "LiveTimer");
				// The casts cut off fractions toward zero; for example, 2.9 becomes 2.
				timer.Length = (int)Number(r, "Length");
				timer.TurnNumber = (int)Number(r, "TurnNumber");
				timer.TimerSeconds = (int)Number(r, "TimerSeconds");
				TimerList.Add(timer);
				timers.Add(timer.Name, timer);
			});
			ReadRows(connection, "StatusBarItems", r =>
			{
				StatusBarItem item = new StatusBarItem();
				item.Name = Text(r, "Name");
				item.Text = Text(r, "Text");
				item.Width = (int)Number(r, "Width");
				// The column name must be spelled exactly as it is written here.
				item.bVisisble = Flag(r, "bVisisble");
				StatusBarItems.Add(item);
			});
			ReadRows(connection, "Media", r =>
			{
				GamePicture picture = new GamePicture();
				picture.TheName = Text(r, "Name");
				// FileData is null when the column is null or does not hold a byte array.
				picture.FileData = r["FileData"] as byte[];
				picture.LayeredImages = Lines(r, "LayeredImages");
				PictureList.Add(picture);
				// Keyed by name so EnhInputData rows with OwnerType "Media" can find their
				// picture.
				pictures.Add(picture.TheName, picture);
			});
			ReadRows(connection, "CustomProperties", r =>
			{
				CustomProperty property = new CustomProperty();
				property.Name = Text(r, "Name");
				property.Value = Text(r, "Value");
				string owner = Text(r, "OwnerName");
				// Rooms and items are matched by Guid text; characters, timers and variables by
				// name. The Player case ignores OwnerName. A row with any other OwnerType is
				// dropped without error.
				switch (Text(r, "OwnerType"))
				{
					case "Room":
						rooms[new Guid(owner)].CustomProperties.Add(property);
						break;
					case "Item":
						items[new Guid(owner)].CustomProperties.Add(property);
						break;
					case "Character":
						characters[owner].CustomProperties.Add(property);
						break;
					case "Player":
						ThePlayer.CustomProperties.Add(property);
						break;
					case "Timer":
						timers[owner].CustomProperties.Add(property);
						break;
					case "Variable":
						variables[owner].CustomProperties.Add(property);
						break;
				}
			});
			ReadRows(connection, "Actions", r =>
			{
				Action action = new Action();
				action.name = Text(r, "name");
				action.actionparent = Text(r, "actionparent");
				action.overridename = Text(r, "overridename");
				action.bActive = Flag(r, "bActive");
				action.bConditionFailOnFirst = Flag(r, "bConditionFailOnFirst");
				action.InputType = Named<Action.ActionInputType>(r, "InputType");
				action.CustomChoiceTitle = Text(r, "CustomChoiceTitle");
				action.CustomChoices = Lines(r, "CustomChoices");
				string owner = Text(r, "OwnerName");
				// No Variable case here. An action with an unmatched OwnerType is attached to
				// nothing, but it is still registered by ID below, so its conditions and commands
				// still load.
				switch (Text(r, "OwnerType"))
				{
					case "Room":
						rooms[new Guid(owner)].Actions.Add(action);
						break;
					case "Item":
						items[new Guid(owner)].Actions.Add(action);
						break;
					case "Character":
						characters[owner].Actions.Add(action);
						break;
					case "Player":
						ThePlayer.Actions.Add(action);
						break;
					case "Timer":
						timers[owner].Actions.Add(action);
						break;
				}
				actions.Add(Convert.ToInt64(r["ID"]), action);
			});

			// Conditions and commands of one list are placed in Position order, counted across
			// both tables (see Schema.sql).
			List<ListEntry> entries = new List<ListEntry>();
			ReadRows(connection, "Conditions", r =>
			{
				Condition condition = new Condition();
				condition.conditionname = Text(r, "conditionname");
				conditions.Add(Convert.ToInt64(r["ID"]), condition);
				entries.Add(new ListEntry(r, condition));
			});
			ReadRows(connection, "Commands", r =>
			{
				Command command = new Command();
				command.cmdtype = Named<Command.CommandType>(r, "cmdtype");
				command.CommandText = Text(r, "CommandText");
				command.CommandPart2 = Text(r, "CommandPart2");
				command.CommandPart3 = Text(r, "CommandPart3");
				command.CommandPart4 = Text(r, "CommandPart4");
				command.CustomChoices = Lines(r, "CustomChoices");
				commands.Add(Convert.ToInt64(r["ID"]), command);
				entries.Add(new ListEntry(r, command));
			});
			// OrderBy is stable, so entries with equal Position keep their reading order, with
			// conditions before commands. For example, a condition at Position 1 with Branch
			// "Conditions" and a command at Position 2 with Branch "Pass" give one condition and
			// one pass command.
			foreach (ListEntry entry in entries.OrderBy(e => e.Position))
			{
				// A null ParentID means the entry sits directly under an action. Otherwise it is
				// nested in a condition, and ActionID is not used.
				if (entry.ParentID is DBNull)
				{
					Action action = actions[Convert.ToInt64(entry.ActionID)];
					// "Conditions" goes to the action's condition list, "Pass" goes to
					// PassCommands and any other Branch goes to FailCommands.
					if (entry.Branch == "Conditions")
					{
						action.Conditions.Add((Condition)entry.Value);
					}
					else
					{
						(entry.Branch == "Pass" ? action.PassCommands : action.FailCommands).Add(entry.Value);
					}
				}
				else
				{
					// For nested entries, any Branch other than "Pass" lands in FailCommands.
					Condition condition = conditions[Convert.ToInt64(entry.ParentID)];
					(entry.Branch == "Pass" ? condition.PassCommands : condition.FailCommands).Add(entry.Value);
				}
			}
			// Checks are appended in row order, which is the order in which each CkType joins the
			// result of the checks before it.
			ReadRows(connection, "Checks", r =>
			{
				Check check = new Check();
				check.CondType = Named<Condition.ConditionType>(r, "CondType");
				check.CkType = Named<CheckType>(r, "CkType");
				check.ConditionStep2 = Text(r, "ConditionStep2");
				check.ConditionStep3 = Text(r, "ConditionStep3");
				check.ConditionStep4 = Text(r, "ConditionStep4");
				conditions[Convert.ToInt64(r["ConditionID"])].Checks.Add(check);
			});
			// Read last because its owners may be actions, commands or media entries. Each row
			// creates a new instance that replaces the owner's default one.
			ReadRows(connection, "EnhInputData", r =>
			{
				EnhInputData data = new EnhInputData();
				data.bUseEnhancedGraphics = Flag(r, "bUseEnhancedGraphics");
				data.bAllowCancel = Flag(r, "bAllowCancel");
				data.NewImage = Text(r, "NewImage");
				// Falls back to the new instance's default font when TextFontName is empty.
				data.TextFont = MakeFont(r, "TextFontName", "TextFontSize", "TextFontStyle", data.TextFont);
				// A null column gives ARGB 0, which the fields treat as "not set".
				data.TextColor = Color.FromArgb((int)Number(r, "TextColor"));
				data.BackgroundColor = Color.FromArgb((int)Number(r, "BackgroundColor"));
				string owner = Text(r, "OwnerName");
				switch (Text(r, "OwnerType"))
				{
					case "Action":
						// For actions and commands, OwnerName holds the row ID as text;
						// non-numeric text makes Convert throw.
						actions[Convert.ToInt64(owner)].EnhInputData = data;
						break;
					case "Command":
						commands[Convert.ToInt64(owner)].EnhInputData = data;
						break;
					case "Media":
						pictures[owner].enhinputdata = data;
						break;
				}
			});

			// An empty version means the game is taken as written with this library's own version.
			CurrentObjectVersionNumber = version == "" ? ObjectVersionNumber : version;
			// Reached only when every table loaded without an exception.
			bDoneWithWaitDlg = true;
		}

		/// <summary>Runs row for each row of the table (or "table order by ..."), in the order the rows were inserted unless told.</summary>
		private static void ReadRows(SqlCeConnection connection, string table, System.Action<SqlCeDataReader> row)
		{
			// "order by rowid" is added unless the argument already has an order clause. For
			// example, "Rooms" becomes "select * from Rooms order by rowid". The argument is
			// placed straight into the SQL text.
			string sql = "select * from " + table + (table.Contains(" order by ") ? "" : " order by rowid");
			// The command and reader are disposed after the loop, but the shared connection stays
			// open.
			using (SqlCeCommand command = new SqlCeCommand(sql, connection))
			using (SqlCeDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					// An exception thrown by the callback ends the loop, and the reader is still
					// disposed.
					row(reader);
				}
			}
		}

		/// <summary>A condition or command row with the list it stands in (see Schema.sql).</summary>
		private class ListEntry
		{
			/// <summary>
			/// ActionID and ParentID keep the raw column values so the code can test for DBNull
			/// before converting.
			/// </summary>
			public readonly object ActionID;
			public readonly object ParentID;
			public readonly string Branch;
			public readonly long Position;
			public readonly object Value;

			public ListEntry(SqlCeDataReader r, object value)
			{
				ActionID = r["ActionID"];
				ParentID = r["ParentID"];
				Branch = Text(r, "Branch");
				// Number returns a double, so Position is cast to long to sort entries.
				Position = (long)Number(r, "Position");
				Value = value;
			}
		}

		private static string Text(SqlCeDataReader r, string column)
		{
			object value = r[column];
			// Database nulls become ""; any other value is converted with ToString.
			return value is DBNull ? "" : value.ToString();
		}

		private static bool Flag(SqlCeDataReader r, string column)
		{
			object value = r[column];
			// Null is false; any non-zero integer or boolean true counts as true.
			return !(value is DBNull) && Convert.ToInt64(value) != 0;
		}

		private static double Number(SqlCeDataReader r, string column)
		{
			object value = r[column];
			// Null is 0; other values are converted with invariant culture.
			return value is DBNull ? 0 : Convert.ToDouble(value, CultureInfo.InvariantCulture);
		}

		/// <summary>The enum value named in the column (names are case-sensitive: DateTime and DATETIME differ), or the first value when empty.</summary>
		private static T Named<T>(SqlCeDataReader r, string column)
		{
			string name = Text(r, column);
			// Parsing ignores no case, so an unknown name throws ArgumentException. Enum.Parse
			// also accepts numeric text such as "2".
			return name == "" ? default(T) : (T)Enum.Parse(typeof(T), name);
		}

		/// <summary>The lines of a text column, without empty ones.</summary>
		private static List<string> Lines(SqlCeDataReader r, string column)
		{
			// "\r\n" is listed before "\n" so Windows line ends leave no stray "\r". For example,
			// "a\r\n\r\nb" gives ["a", "b"].
			return new List<string>(Text(r, column).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
		}

		private static DateTime Date(string text)
		{
			// Uses the shared en-US format, with the month before the day; "" gives
			// DateTime.MinValue instead of throwing.
			return text == "" ? DateTime.MinValue : Convert.ToDateTime(text, myDTFI);
		}

		private static Font MakeFont(SqlCeDataReader r, string nameColumn, string sizeColumn, string styleColumn, Font fallback)
		{
			string name = Text(r, nameColumn);
			// An empty font name returns the caller's fallback, which may be null.
			if (name == "")
			{
				return fallback;
			}
			double size = Number(r, sizeColumn);
			// A size of zero, a negative size or a null size gives 10 points. The style is read by
			// name, and flag combinations such as "Bold, Italic" are accepted.
			return new Font(name, size > 0 ? (float)size : 10f, Named<FontStyle>(r, styleColumn));
		}
	}
}
