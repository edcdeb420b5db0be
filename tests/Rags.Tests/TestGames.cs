using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using RagsLib;

namespace Rags.Tests
{
	/// <summary>
	/// Builds small game databases for the tests: a SQLite file made from the schema shipped in
	/// RagsLib.dll, filled with rows through parameterised SQL. Example() holds the example game
	/// (two rooms joined by an exit, an item, a character, a variable, a picture and an action).
	/// </summary>
	internal sealed class TestGames : IDisposable
	{
		public static readonly Guid Hall = new Guid("6e0b1a3c-0000-4000-8000-000000000001");
		public static readonly Guid Garden = new Guid("6e0b1a3c-0000-4000-8000-000000000002");
		public static readonly Guid Lamp = new Guid("6e0b1a3c-0000-4000-8000-000000000003");

		public readonly string FileName;
		private readonly IDbConnection connection;
		private readonly bool temporary;

		/// <summary>An empty game database in a new temporary file, deleted on Dispose.</summary>
		public TestGames() : this(Path.Combine(Path.GetTempPath(), "rags-test-" + Guid.NewGuid().ToString("N") + ".rag"))
		{
			temporary = true;
		}

		/// <summary>An empty game database at fileName (replacing any file there).</summary>
		public TestGames(string fileName)
		{
			FileName = fileName;
			File.Delete(fileName);
			connection = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateConnection();
			connection.ConnectionString = "Data Source=" + fileName;
			connection.Open();
			using (StreamReader schema = new StreamReader(typeof(Game).Assembly.GetManifestResourceStream("RagsLib.Schema.sql")))
			{
				Execute(schema.ReadToEnd());
			}
		}

		/// <summary>The example game in a temporary file, or at fileName.</summary>
		public static TestGames Example(string fileName = null)
		{
			TestGames games = fileName == null ? new TestGames() : new TestGames(fileName);
			games.Add("GameData", "Title", "The Example", "OpeningMessage", "You wake up in a hall.", "AuthorName", "Tester",
				"GameVersion", "1.2", "GameInformation", "A test game.", "ObjectVersionNumber", "2.4.16.0",
				"FontName", "Arial", "FontSize", 11.0, "FontStyle", "Bold", "SortOrderInventory", "Desc");
			games.Add("Rooms", "UniqueID", Hall.ToString(), "Name", "Hall", "Description", "A long hall.", "RoomPic", "hall.png",
				"bEnterFirstTime", 1, "bLeaveFirstTime", 1);
			games.Add("Rooms", "UniqueID", Garden.ToString(), "Name", "Garden", "SDesc", "The garden", "RoomGroup", "Outside",
				"bEnterFirstTime", 1, "bLeaveFirstTime", 1);
			games.Add("Exits", "RoomID", Hall.ToString(), "Direction", "North", "bActive", 1, "DestinationRoom", Garden.ToString(), "PortalObjectName", "<None>");
			games.Add("Exits", "RoomID", Garden.ToString(), "Direction", "South", "bActive", 1, "DestinationRoom", Hall.ToString(), "PortalObjectName", "<None>");
			games.Add("Player", "Name", "Ann", "PlayerGender", "Female", "StartingRoom", Hall.ToString());
			games.Add("Items", "UniqueIdentifier", Lamp.ToString(), "Name", "lamp", "GroupName", "Lights", "preposition", "a",
				"locationtype", "InLocation", "locationname", Hall.ToString(), "bVisible", 1, "bCarryable", 1, "dWeight", 2.5);
			games.Add("ItemGroups", "Name", "Lights", "parent", "");
			games.Add("Characters", "Charname", "Bob", "Description", "A gardener.", "CurrentRoom", Garden.ToString(), "CharGender", "Male");
			games.Add("Variables", "varname", "score", "vartype", "DOUBLE", "dNumType", 5.0, "dMin", "0", "dMax", "10");
			games.Add("Media", "Name", "hall.png", "GroupName", "Rooms", "FileData", Png(4, 3));
			games.Add("CustomProperties", "OwnerType", "Item", "OwnerName", Lamp.ToString(), "Name", "fuel", "Value", "full");
			// Examine the lamp: a condition on the score whose pass list holds a command and a
			// nested condition on the player's room; a fail command; then the action's own commands.
			long action = games.Add("Actions", "OwnerType", "Item", "OwnerName", Lamp.ToString(), "name", "Examine",
				"actionparent", "None", "bActive", 1, "bConditionFailOnFirst", 1, "InputType", "None");
			long scoreIs5 = games.Add("Conditions", "ActionID", action, "Branch", "Conditions", "Position", 1, "conditionname", "score is 5");
			games.Add("Checks", "ConditionID", scoreIs5, "CondType", "ExpressionIs", "CkType", "And",
				"ConditionStep2", "score", "ConditionStep3", "Equals", "ConditionStep4", "5");
			games.Add("Commands", "ActionID", action, "ParentID", scoreIs5, "Branch", "Pass", "Position", 1, "cmdtype", "CT_WriteText", "CommandText", "The lamp glows.");
			long inHall = games.Add("Conditions", "ActionID", action, "ParentID", scoreIs5, "Branch", "Pass", "Position", 2, "conditionname", "in the hall");
			games.Add("Checks", "ConditionID", inHall, "CondType", "PlayerIsInRoom", "ConditionStep2", Hall.ToString());
			games.Add("Commands", "ActionID", action, "ParentID", inHall, "Branch", "Pass", "Position", 1, "cmdtype", "CT_WriteText", "CommandText", "It lights the hall.");
			games.Add("Commands", "ActionID", action, "ParentID", scoreIs5, "Branch", "Fail", "Position", 1, "cmdtype", "CT_WriteText", "CommandText", "The lamp is dark.");
			games.Add("Commands", "ActionID", action, "Branch", "Pass", "Position", 1, "cmdtype", "CT_WriteText", "CommandText", "You look at the lamp.");
			return games;
		}

		/// <summary>Inserts one row: column names and values alternate. Returns the new row's rowid.</summary>
		public long Add(string table, params object[] columnsAndValues)
		{
			using (IDbCommand command = connection.CreateCommand())
			{
				string columns = "", values = "";
				for (int i = 0; i < columnsAndValues.Length; i += 2)
				{
					columns += (i == 0 ? "" : ", ") + columnsAndValues[i];
					values += (i == 0 ? "" : ", ") + "@p" + i;
					IDbDataParameter parameter = command.CreateParameter();
					parameter.ParameterName = "@p" + i;
					parameter.Value = columnsAndValues[i + 1];
					command.Parameters.Add(parameter);
				}
				command.CommandText = "insert into " + table + " (" + columns + ") values (" + values + "); select last_insert_rowid();";
				return Convert.ToInt64(command.ExecuteScalar());
			}
		}

		public void Execute(string sql)
		{
			using (IDbCommand command = connection.CreateCommand())
			{
				command.CommandText = sql;
				command.ExecuteNonQuery();
			}
		}

		/// <summary>Loads the game through the library, as the program does.</summary>
		public Game Load()
		{
			Game.DBName = FileName;
			Game.GetDBConnection();
			return new Game(FileName);
		}

		/// <summary>A blue PNG picture of the given size.</summary>
		public static byte[] Png(int width, int height)
		{
			return Png(width, height, Color.SteelBlue);
		}

		/// <summary>A PNG picture of the given size in one colour.</summary>
		public static byte[] Png(int width, int height, Color color)
		{
			using (Bitmap bitmap = new Bitmap(width, height))
			using (Graphics graphics = Graphics.FromImage(bitmap))
			using (MemoryStream stream = new MemoryStream())
			{
				graphics.Clear(color);
				bitmap.Save(stream, ImageFormat.Png);
				return stream.ToArray();
			}
		}

		public void Dispose()
		{
			connection.Dispose();
			if (temporary)
			{
				File.Delete(FileName);
			}
		}
	}
}
