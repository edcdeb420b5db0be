using System.Drawing;
using System.Windows.Forms;
using RagsLib;
using RagsLib.Objects;
using Action = RagsLib.Action;

namespace Rags
{
	/// <summary>
	/// Asks for the extra input of an action or command: typed text (txtInput), or one entry of a
	/// list (dgvItems; each row's Tag is the entry and Cells[0] its caption). The lists come from
	/// the main window's lists as the input type says; for custom choices the caller passes the
	/// choices as the first list. OK accepts; OK with nothing typed or chosen returns Retry;
	/// Cancel cancels.
	/// </summary>
	public class AdditionalInputFrm : Form
	{
		public Label lblTitle;
		public TextBox txtInput;
		public DataGridView dgvItems;
		public Button btnOK;
		public Button btnCancel;
		private bool bTextInput;

		public AdditionalInputFrm(Action.ActionInputType inputType, ref ListBox first, ref ListBox roomObjects, ref ListBox characters)
		{
			InitializeComponent();
			switch (inputType)
			{
				case Action.ActionInputType.CustomChoice:
				case Action.ActionInputType.Inventory:
					AddRows(first, false, false);
					break;
				case Action.ActionInputType.VisibleObject:
					AddRows(first, false, false);
					AddRows(roomObjects, false, false);
					AddRows(characters, true, false);
					break;
				case Action.ActionInputType.VisibleCharacter:
					AddRows(characters, false, true);
					break;
				case Action.ActionInputType.VisibleObjectInventory:
					AddRows(first, false, false);
					AddRows(roomObjects, false, false);
					AddRows(characters, true, true);
					break;
				default:
					bTextInput = true;
					break;
			}
			this.txtInput.Visible = bTextInput;
			this.dgvItems.Visible = !bTextInput;
		}

		/// <summary>
		/// Adds the entries of a list: all of them, or (from the character list, which also holds
		/// the objects characters carry) only its objects and/or only its characters.
		/// </summary>
		private void AddRows(ListBox list, bool onlyObjects, bool onlyCharacters)
		{
			foreach (object item in list.Items)
			{
				bool take = (!onlyObjects && !onlyCharacters) || (onlyObjects && item is GameObject) || (onlyCharacters && item is Character);
				if (!take)
				{
					continue;
				}
				int row = this.dgvItems.Rows.Add(item.ToString());
				this.dgvItems.Rows[row].Tag = item;
			}
		}

		private void InitializeComponent()
		{
			this.lblTitle = new Label();
			this.txtInput = new TextBox();
			this.dgvItems = new DataGridView();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			FlowLayoutPanel pnlButtons = new FlowLayoutPanel();

			this.lblTitle.Dock = DockStyle.Top;
			this.lblTitle.Height = 40;
			this.lblTitle.Padding = new Padding(5);
			this.lblTitle.Text = "Please make a selection:";

			this.txtInput.Dock = DockStyle.Top;

			this.dgvItems.Dock = DockStyle.Fill;
			this.dgvItems.ReadOnly = true;
			this.dgvItems.AllowUserToAddRows = false;
			this.dgvItems.AllowUserToDeleteRows = false;
			this.dgvItems.AllowUserToResizeRows = false;
			this.dgvItems.RowHeadersVisible = false;
			this.dgvItems.ColumnHeadersVisible = false;
			this.dgvItems.MultiSelect = false;
			this.dgvItems.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.dgvItems.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			this.dgvItems.Columns.Add("Item", "Item");
			this.dgvItems.CellDoubleClick += new DataGridViewCellEventHandler(this.dgvItems_CellDoubleClick);

			this.btnOK.Text = "OK";
			this.btnOK.Size = new Size(75, 25);
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Size = new Size(75, 25);
			this.btnCancel.DialogResult = DialogResult.Cancel;
			pnlButtons.Dock = DockStyle.Bottom;
			pnlButtons.Height = 40;
			pnlButtons.Padding = new Padding(5);
			pnlButtons.FlowDirection = FlowDirection.RightToLeft;
			pnlButtons.Controls.Add(this.btnCancel);
			pnlButtons.Controls.Add(this.btnOK);

			// Fill first, then the edges, so the grid takes the space between them.
			this.Controls.Add(this.dgvItems);
			this.Controls.Add(this.txtInput);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(pnlButtons);
			this.ClientSize = new Size(300, 250);

			this.Text = "Input";
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.ControlBox = false;
			this.ShowInTaskbar = false;
			// The callers place it over the main picture or centre it.
			this.StartPosition = FormStartPosition.Manual;
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			bool empty = bTextInput ? this.txtInput.Text == string.Empty : this.dgvItems.SelectedRows.Count == 0;
			this.DialogResult = empty ? DialogResult.Retry : DialogResult.OK;
		}

		private void dgvItems_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex >= 0)
			{
				this.DialogResult = DialogResult.OK;
			}
		}
	}
}
