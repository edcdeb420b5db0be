/*
 * Shows a running game's variables and custom properties in two editable grids and keeps a log
 * grid of execution and error lines. The constructor keeps the Game, and the Load event calls
 * RefreshVars, which refills the variables grid and then the custom-properties grid. Edits in
 * either grid are written back into the Game objects, which are found from the row's Name text or
 * its Tag. Other code appends to the log through AddExecutionData and AddErrorData. Closing the
 * window in the normal state saves its position and size in the current user's registry key.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Microsoft.Win32;
using RagsLib;
using RagsLib.Objects;
using Timer = RagsLib.Timer;

namespace Rags
{
	public class DebugDataFrm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private DataGridView dgvVariables;
		/// <summary>
		/// The game that every handler reads and edits. The ref parameter's reference is copied
		/// once in the constructor, so assigning a new Game to the caller's variable later does not
		/// change what this window shows.
		/// </summary>
		private Game myGame = null;
		private DataGridViewTextBoxColumn VarName;
		private DataGridViewTextBoxColumn VarValue;

		public DebugDataFrm(ref Game curgame)
		{
			// 
			// Required for Windows Form Designer support
			//
			myGame = curgame;
			this.InitializeComponent();
		}

		/// <summary>
		/// The game this window shows.
		/// </summary>
		public Game TheGame
		{
			get { return myGame; }
		}

		private void DebugDataFrm_Load(object sender, EventArgs e)
		{
			// Fills both grids when the form is first shown. Later refreshes come from calls to
			// RefreshVars.
			RefreshVars();
		}

		/// <summary>
		/// Rebuilds the variables grid from VariableList. It adds one row per scalar variable, one
		/// row per element of an array, and one row per entry of an element that is itself an
		/// ArrayList. For example, a double array "x" holding 1.5 and then an ArrayList of "a" and
		/// "b" gives the rows x(0)=1.5, x(1)(0)=a and x(1)(1)=b.
		/// </summary>
		public void RefreshVars()
		{
			try
			{
				// The grid is cleared first so that repeated refreshes do not duplicate rows.
				dgvVariables.Rows.Clear();

				foreach (GameVariable gv in myGame.VariableList)
				{
					string strRow = String.Empty;
					switch (gv.vartype)
					{
						case GameVariable.VarType.DOUBLE_ARRAY:
							for (int i = 0; i < gv.VarArray.Count; i++)
							{
								// An element is either a scalar or an ArrayList of inner entries.
								// The as cast yields null for anything that is not an ArrayList,
								// which selects the scalar branch. In a double array that scalar
								// must be a boxed double, or the cast throws and the catch ends
								// the listing.
								ArrayList AL = gv.VarArray[i] as ArrayList;
								if (AL == null)
								{
									strRow = ((double)gv.VarArray[i]).ToString();
									dgvVariables.Rows.Add(new string[2] { gv.varname + "(" + i + ")", strRow });
								}
								else
								{
									int j = 0;
									// Inner entries are enumerated as strings. An entry of another
									// type throws, and the catch below reports it.
									foreach (string s in AL)
									{
										strRow = s;
										dgvVariables.Rows.Add(new string[2] { gv.varname + "(" + i + ")" + "(" + j + ")", strRow });

										j++;
									}
								}
							}
							break;
						case GameVariable.VarType.STRING_ARRAY:
							for (int i = 0; i < gv.VarArray.Count; i++)
							{
								ArrayList AL = gv.VarArray[i] as ArrayList;
								if (AL == null)
								{
									strRow = (gv.VarArray[i]).ToString();
									dgvVariables.Rows.Add(new string[2] { gv.varname + "(" + i + ")", strRow });
								}
								else
								{
									int j = 0;
									foreach (string s in AL)
									{
										strRow = s;
										dgvVariables.Rows.Add(new string[2] { gv.varname + "(" + i + ")" + "(" + j + ")", strRow });

										j++;
									}
								}
							}
							break;

						case GameVariable.VarType.DATETIME_ARRAY:
							for (int i = 0; i < gv.VarArray.Count; i++)
							{
								ArrayList AL = gv.VarArray[i] as ArrayList;
								if (AL == null)
								{
									// Scalar date elements must be boxed DateTime values. Nested
									// entries are strings and are parsed with Convert.ToDateTime
									// under the current culture.
									DateTime DT = (DateTime) gv.VarArray[i];
									// The pattern gives the day name, month name, day, year and
									// 12-hour time with its AM/PM designator, with names taken
									// from Game.myDTFI. The DATETIME case and the edit handler use
									// the same pattern.
									strRow = DT.ToString("dddd, MMMM, dd yyyy hh:mm:ss tt", Game.myDTFI);
									dgvVariables.Rows.Add(new string[2] { gv.varname + "(" + i + ")", strRow });
								}
								else
								{
									int j = 0;
									foreach (string s in AL)
									{
										DateTime DT = Convert.ToDateTime(s);
										strRow = DT.ToString("dddd, MMMM, dd yyyy hh:mm:ss tt", Game.myDTFI);
										dgvVariables.Rows.Add(new string[2] { gv.varname + "(" + i + ")" + "(" + j + ")", strRow });

										j++;
									}
								}
							}
							break;

						// Variables of this type get no row at all.
						case GameVariable.VarType.DateTimeNow:
							break;

						case GameVariable.VarType.DATETIME:
							strRow = gv.dtDateTime.ToString("dddd, MMMM, dd yyyy hh:mm:ss tt", Game.myDTFI);
							dgvVariables.Rows.Add(new string[2] { gv.varname, strRow });
							break;

						case GameVariable.VarType.DOUBLE:
							strRow = gv.dNumType.ToString();
							dgvVariables.Rows.Add(new string[2] { gv.varname, strRow });
							break;
						case GameVariable.VarType.STRING:
							strRow = gv.sString;
							dgvVariables.Rows.Add(new string[2] { gv.varname, strRow });
							break;
					}
				}
			}
			catch (Exception ex)
			{
				// A variable that cannot be listed ends the list and is reported in the log.
				AddErrorData("ERROR: Listing the variables stopped: " + ex.Message);
			}
			// This call sits outside the try, so custom properties are still listed when the
			// variable listing stops on an error.
			PopulateCustomPropertiesList();

		}

		/// <summary>
		/// Lists custom properties in this order: rooms, the player, items, characters, variables
		/// and timers. Each Name cell carries a prefix that dgvCustProp_CellEndEdit splits on ':'.
		/// Room and item rows also get a Tag used to find their owner, while the other kinds are
		/// found again by name.
		/// </summary>
		private void PopulateCustomPropertiesList()
		{
			dgvCustProp.Rows.Clear();

			foreach (Room thisroom in myGame.RoomList)
			{
				foreach (CustomProperty cp in thisroom.CustomProperties)
				{
					int row = dgvCustProp.Rows.Add(new string[2] { "ROOM:" + thisroom.Name + ":" + cp.Name, cp.Value });
					// The Tag holds the room's Guid, and the edit handler casts it back to Guid
					// for GetRoomByID.
					dgvCustProp.Rows[row].Tag = thisroom.UniqueID;
				}
			}
			foreach (CustomProperty cp in myGame.ThePlayer.CustomProperties)
			{
				dgvCustProp.Rows.Add(new string[2] { "PLAYER:" + cp.Name, cp.Value });
			}
			foreach (GameObject thisitem in myGame.ObjectList)
			{
				foreach (CustomProperty cp in thisitem.CustomProperties)
				{
					int row = dgvCustProp.Rows.Add(new string[2] { "ITEM:" + thisitem.name + ":" + cp.Name, cp.Value });
					// The Tag holds the item's UniqueIdentifier, which the edit handler passes to
					// GetObjectByName as text.
					dgvCustProp.Rows[row].Tag = thisitem.UniqueIdentifier;
				}
			}
			foreach (Character thisChar in myGame.CharacterList)
			{
				foreach (CustomProperty cp in thisChar.CustomProperties)
				{
					dgvCustProp.Rows.Add(new string[2] { "CHAR:" + thisChar.Charname + ":" + cp.Name, cp.Value });
				}
			}
			foreach (GameVariable thisVar in myGame.VariableList)
			{
				foreach (CustomProperty cp in thisVar.CustomProperties)
				{
					dgvCustProp.Rows.Add(new string[2] { "VAR:" + thisVar.varname + ":" + cp.Name, cp.Value });
				}
			}
			foreach (Timer thisTimer in myGame.TimerList)
			{
				foreach (CustomProperty cp in thisTimer.CustomProperties)
				{
					dgvCustProp.Rows.Add(new string[2] { "TIMER:" + thisTimer.Name + ":" + cp.Name, cp.Value });
				}
			}
		}

		/// <summary>
		/// Only the Value column can be edited, because the Name column is read-only.
		/// </summary>
		private void dgvVariables_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			GameVariable gv = null;
			// The variable is matched by the exact text of the Name cell. Array rows are labelled
			// "name(i)" or "name(i)(j)", so they match no variable and the edit is dropped by the
			// null check, as does the blank new row, whose Name cell holds no value.
			string vname = Convert.ToString(dgvVariables[0, e.RowIndex].Value);

			for (int i = 0; i < myGame.VariableList.Count; i++)
			{
				if (((GameVariable)myGame.VariableList[i]).varname == vname)
				{
					gv = (GameVariable)myGame.VariableList[i];
					break;
				}
			}

			if (gv == null)
				return;


			// Only the scalar types are written back. An edit to any other type leaves the game
			// unchanged, while the cell keeps the typed text.
			switch (gv.vartype)
			{
				case GameVariable.VarType.DATETIME:
					// Parsed with the current culture. Text it cannot parse is refused and the
					// stored date is shown again.
					DateTime dt;
					if (DateTime.TryParse(Convert.ToString(dgvVariables[e.ColumnIndex, e.RowIndex].Value), out dt))
						gv.dtDateTime = dt;
					else
						dgvVariables[e.ColumnIndex, e.RowIndex].Value = gv.dtDateTime.ToString("dddd, MMMM, dd yyyy hh:mm:ss tt", Game.myDTFI);
					break;

				case GameVariable.VarType.STRING:
					// Text is stored exactly as typed, with no validation.
					gv.sString = dgvVariables[e.ColumnIndex, e.RowIndex].Value.ToString();
					break;

				case GameVariable.VarType.DOUBLE:
					// Text that is no number is refused and the stored number is shown again.
					double d;
					if (double.TryParse(Convert.ToString(dgvVariables[e.ColumnIndex, e.RowIndex].Value), out d))
						gv.dNumType = d;
					else
						dgvVariables[e.ColumnIndex, e.RowIndex].Value = gv.dNumType.ToString();
					break;
			}
		}

		/// <summary>
		/// Bounds are saved only in the Normal state, so minimized or maximized sizes are never
		/// stored. Each value is written as a string.
		/// </summary>
		private void DebugDataFrm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (WindowState == FormWindowState.Normal)
			{

				Registry.SetValue(
				  @"HKEY_CURRENT_USER\Software\Rags",
				  "DebugFrmTop", this.Top.ToString());

				Registry.SetValue(
				  @"HKEY_CURRENT_USER\Software\Rags",
				  "DebugFrmLeft", this.Left.ToString());

				Registry.SetValue(
				  @"HKEY_CURRENT_USER\Software\Rags",
				  "DebugFrmWidth", this.Width.ToString());

				Registry.SetValue(
				  @"HKEY_CURRENT_USER\Software\Rags",
				  "DebugFrmHeight", this.Height.ToString());
			}
		}

		/// <summary>
		/// Appends one log row. When bBold is true, the row is marked with a yellow background
		/// rather than a bold font.
		/// </summary>
		public void AddExecutionData(string sString, bool bBold)
		{
			if (dgvExecutionList.Columns.Count <= 0)
			{
				// Only use debugger if form exists.
				return;
			}
			int NewRow = dgvExecutionList.Rows.Add(new string[1] { sString });
			if (bBold == true)
			{
				dgvExecutionList.Rows[NewRow].DefaultCellStyle.BackColor = System.Drawing.Color.Yellow;
			}

			// Scrolling to the new row keeps the newest entry visible. The shown code never
			// removes log rows, so the log grows with every call.
			dgvExecutionList.FirstDisplayedScrollingRowIndex = NewRow;
		}

		public void AddErrorData(string sString)
		{
			if (dgvExecutionList.Columns.Count <= 0)
			{
				// Only use debugger if form exists.
				return;
			}
			int NewRow = dgvExecutionList.Rows.Add(new string[1] { sString });
			// The red background sets error rows apart from the yellow highlighted execution rows.
			dgvExecutionList.Rows[NewRow].DefaultCellStyle.BackColor = System.Drawing.Color.Red;

			dgvExecutionList.FirstDisplayedScrollingRowIndex = NewRow;

		}

		private void dgvCustProp_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			// Name cells are "KIND:owner:property", or "PLAYER:property" with no owner. The
			// property name is at parts[1] for PLAYER and at parts[2] for the other kinds. A name
			// that itself contains ':' shifts these positions. The blank new row has no name and
			// is left by the length check.
			string[] parts = Convert.ToString(dgvCustProp[0, e.RowIndex].Value).Split(':');
			if (parts.Length < 2)
				return;

			// The edited value is read only after the name check, so the blank new row never
			// reaches this line.
			string sValue = dgvCustProp[e.ColumnIndex, e.RowIndex].Value.ToString();

			switch (parts[0])
			{
				case "ROOM":
					Room thisRoom = null;
					if (dgvCustProp.Rows[e.RowIndex].Tag != null)
					{
						// Room rows are located by the Guid stored in the Tag, not by the name
						// text.
						thisRoom = myGame.GetRoomByID((Guid)dgvCustProp.Rows[e.RowIndex].Tag);
					}
					if (thisRoom != null)
					{

						foreach (CustomProperty cp in thisRoom.CustomProperties)
						{
							// Only the first property with a matching name is updated, and the
							// handler returns right after it.
							if (cp.Name == parts[2])
							{
								cp.Value = sValue;
								return;
							}
						}
					}
					break;
				case "PLAYER":
					foreach (CustomProperty cp in myGame.ThePlayer.CustomProperties)
					{
						if (cp.Name == parts[1])
						{
							cp.Value = sValue;
							return;
						}
					}
					break;
				case "ITEM":
					GameObject thisObj = null;
					if (dgvCustProp.Rows[e.RowIndex].Tag != null)
					{
						thisObj = myGame.GetObjectByName(dgvCustProp.Rows[e.RowIndex].Tag.ToString());
					}
					if (thisObj != null)
					{
						foreach (CustomProperty cp in thisObj.CustomProperties)
						{
							if (cp.Name == parts[2])
							{
								cp.Value = sValue;
								return;
							}
						}
					}
					break;
				case "CHAR":
					Character thisChar = null;
					// Character, variable and timer rows carry no Tag, so their owner is looked up
					// by the name in parts[1].
					thisChar = myGame.GetCharacterByName(parts[1]);
					if (thisChar != null)
					{
						foreach (CustomProperty cp in thisChar.CustomProperties)
						{
							if (cp.Name == parts[2])
							{
								cp.Value = sValue;
								return;
							}
						}
					}
					break;
				case "VAR":
					GameVariable thisVar = null;
					thisVar = myGame.GetVariableByName(parts[1]);
					if (thisVar != null)
					{
						foreach (CustomProperty cp in thisVar.CustomProperties)
						{
							if (cp.Name == parts[2])
							{
								cp.Value = sValue;
								return;
							}
						}
					}
					break;
				case "TIMER":
					Timer thisTimer = null;
					thisTimer = myGame.GetTimerByName(parts[1]);
					if (thisTimer != null)
					{
						foreach (CustomProperty cp in thisTimer.CustomProperties)
						{
							if (cp.Name == parts[2])
							{
								cp.Value = sValue;
								return;
							}
						}
					}
					break;
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(DebugDataFrm));
            this.dgvVariables = new System.Windows.Forms.DataGridView();
            this.VarName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.VarValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.dgvExecutionList = new System.Windows.Forms.DataGridView();
            this.Data = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.dgvCustProp = new System.Windows.Forms.DataGridView();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            ((System.ComponentModel.ISupportInitialize)(this.dgvVariables)).BeginInit();
            this.tabControl1.SuspendLayout();
            this.tabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvExecutionList)).BeginInit();
            this.tabPage1.SuspendLayout();
            this.tabPage4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCustProp)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvVariables
            // 
            this.dgvVariables.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvVariables.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.VarName,
            this.VarValue});
            this.dgvVariables.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvVariables.Location = new System.Drawing.Point(3, 3);
            this.dgvVariables.Name = "dgvVariables";
            this.dgvVariables.RowHeadersWidth = 4;
            this.dgvVariables.Size = new System.Drawing.Size(569, 351);
            this.dgvVariables.TabIndex = 1;
            this.dgvVariables.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvVariables_CellEndEdit);
            // 
            // VarName
            // 
            this.VarName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.VarName.HeaderText = "Name";
            this.VarName.Name = "VarName";
            this.VarName.ReadOnly = true;
            // 
            // VarValue
            // 
            this.VarValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.VarValue.HeaderText = "Value";
            this.VarValue.Name = "VarValue";
            // 
            // tabControl1
            // 
            this.tabControl1.Alignment = System.Windows.Forms.TabAlignment.Bottom;
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(583, 383);
            this.tabControl1.TabIndex = 2;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.dgvExecutionList);
            this.tabPage3.Location = new System.Drawing.Point(4, 4);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(575, 357);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Execution Log";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // dgvExecutionList
            // 
            this.dgvExecutionList.AllowUserToAddRows = false;
            this.dgvExecutionList.AllowUserToDeleteRows = false;
            this.dgvExecutionList.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dgvExecutionList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvExecutionList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Data});
            this.dgvExecutionList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvExecutionList.Location = new System.Drawing.Point(3, 3);
            this.dgvExecutionList.Name = "dgvExecutionList";
            this.dgvExecutionList.ReadOnly = true;
            this.dgvExecutionList.RowHeadersWidth = 4;
            this.dgvExecutionList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvExecutionList.Size = new System.Drawing.Size(569, 351);
            this.dgvExecutionList.TabIndex = 1;
            // 
            // Data
            // 
            this.Data.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Data.HeaderText = "Execution Data";
            this.Data.Name = "Data";
            this.Data.ReadOnly = true;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.dgvVariables);
            this.tabPage1.Location = new System.Drawing.Point(4, 4);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(575, 357);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Variables";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.dgvCustProp);
            this.tabPage4.Location = new System.Drawing.Point(4, 4);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage4.Size = new System.Drawing.Size(575, 357);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "Custom Properties";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // dgvCustProp
            // 
            this.dgvCustProp.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvCustProp.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewTextBoxColumn2});
            this.dgvCustProp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvCustProp.Location = new System.Drawing.Point(3, 3);
            this.dgvCustProp.Name = "dgvCustProp";
            this.dgvCustProp.RowHeadersWidth = 4;
            this.dgvCustProp.Size = new System.Drawing.Size(569, 351);
            this.dgvCustProp.TabIndex = 2;
            this.dgvCustProp.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCustProp_CellEndEdit);
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn1.HeaderText = "Name";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn2.HeaderText = "Value";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            // 
            // tabPage2
            // 
            this.tabPage2.Location = new System.Drawing.Point(4, 4);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(575, 357);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Player";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // DebugDataFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(583, 383);
            this.Controls.Add(this.tabControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DebugDataFrm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DebugDataFrm";
            this.Load += new System.EventHandler(this.DebugDataFrm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DebugDataFrm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.dgvVariables)).EndInit();
            this.tabControl1.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvExecutionList)).EndInit();
            this.tabPage1.ResumeLayout(false);
            this.tabPage4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvCustProp)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Component disposal happens only on an explicit Dispose, not during finalization. The
			// child controls are disposed by the base Form through its Controls collection.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// The log grid, written only by AddExecutionData and AddErrorData. It is read-only and has
		/// no new-row line.
		/// </summary>
		private DataGridView dgvExecutionList;
		private DataGridViewTextBoxColumn Data;
		private TabControl tabControl1;
		private TabPage tabPage3;
		private TabPage tabPage2;
		private TabPage tabPage1;
		private TabPage tabPage4;
		/// <summary>
		/// The custom-properties grid, which PopulateCustomPropertiesList fills and
		/// dgvCustProp_CellEndEdit reads back.
		/// </summary>
		private DataGridView dgvCustProp;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
	}
}
