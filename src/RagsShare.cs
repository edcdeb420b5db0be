/*
 * Lists the shared games the CheckUpdates service returns and lets the user download, upload or
 * remove one. Each grid row keeps its ShareData in Tag, and Download and Remove read the share's
 * index from there. Each action that succeeds reloads the grid through RefreshList, which also
 * runs when the form loads. Any exception goes to ShowError, and the reload is then skipped.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Rags
{
	/// <summary>
	/// Shared games, through the update web service (CheckUpdates): lists the shares, downloads
	/// the chosen one to a file, uploads a game file with its details, and removes one's own
	/// share (the uploader's email and password). Errors from the service are shown.
	/// </summary>
	public class RagsShare : Form
	{
		private DataGridView dgvShares;
		private TextBox txtEmail;
		private TextBox txtPassword;
		private TextBox txtNickname;
		private TextBox txtShareName;
		private TextBox txtCategory;
		private TextBox txtDescription;
		private CheckBox chkExplicit;

		public RagsShare()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.dgvShares = new DataGridView
			{
				Location = new Point(10, 10),
				Size = new Size(620, 220),
				ReadOnly = true,
				AllowUserToAddRows = false,
				AllowUserToDeleteRows = false,
				RowHeadersVisible = false,
				MultiSelect = false,
				SelectionMode = DataGridViewSelectionMode.FullRowSelect,
				AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
			};
			foreach (string column in new string[] { "Name", "Category", "By", "Size", "Downloads", "Updated", "Description" })
			{
				this.dgvShares.Columns.Add(column, column);
			}
			Button btnRefresh = new Button { Text = "Refresh", Location = new Point(10, 240), Size = new Size(100, 25) };
			btnRefresh.Click += delegate { RefreshList(); };
			Button btnDownload = new Button { Text = "Download...", Location = new Point(120, 240), Size = new Size(100, 25) };
			btnDownload.Click += delegate { Download(); };

			GroupBox grpMine = new GroupBox { Text = "Your share", Location = new Point(10, 275), Size = new Size(620, 200) };
			this.txtEmail = AddField(grpMine, "Email:", 20, 20, 200);
			this.txtPassword = AddField(grpMine, "Password:", 320, 20, 200);
			this.txtPassword.UseSystemPasswordChar = true;
			this.txtNickname = AddField(grpMine, "Nickname:", 20, 50, 200);
			this.txtShareName = AddField(grpMine, "Share name:", 320, 50, 200);
			this.txtCategory = AddField(grpMine, "Category:", 20, 80, 200);
			this.chkExplicit = new CheckBox { Text = "Explicit content", Location = new Point(320, 80), AutoSize = true };
			grpMine.Controls.Add(this.chkExplicit);
			this.txtDescription = AddField(grpMine, "Description:", 20, 110, 500);
			Button btnUpload = new Button { Text = "Upload game file...", Location = new Point(100, 155), Size = new Size(150, 25) };
			btnUpload.Click += delegate { Upload(); };
			Button btnRemove = new Button { Text = "Remove selected share", Location = new Point(260, 155), Size = new Size(150, 25) };
			btnRemove.Click += delegate { Remove(); };
			grpMine.Controls.Add(btnUpload);
			grpMine.Controls.Add(btnRemove);

			Button btnClose = new Button { Text = "Close", DialogResult = DialogResult.OK, Location = new Point(555, 485), Size = new Size(75, 25) };

			this.Controls.AddRange(new Control[] { this.dgvShares, btnRefresh, btnDownload, grpMine, btnClose });
			this.Text = "Shared games";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(640, 520);
			this.CancelButton = btnClose;
			this.Load += delegate { RefreshList(); };
		}

		private static TextBox AddField(GroupBox box, string caption, int x, int y, int width)
		{
			// The label spans x-10 to x+70 and the box starts at x+75, leaving a 5-pixel gap; the
			// label is also set 3 pixels lower than the box.
			box.Controls.Add(new Label { Text = caption, Location = new Point(x - 10, y + 3), Size = new Size(80, 20), TextAlign = ContentAlignment.MiddleRight });
			TextBox text = new TextBox { Location = new Point(x + 75, y), Width = width };
			box.Controls.Add(text);
			return text;
		}

		private void RefreshList()
		{
			try
			{
				object[] shares = new CheckUpdates().GetShareDataSummary();
				// The rows are cleared only after the call returns, so a failing service leaves
				// the old list in place; a null result gives an empty grid.
				this.dgvShares.Rows.Clear();
				foreach (object item in shares ?? new object[0])
				{
					ShareData share = item as ShareData;
					if (share == null)
					{
						continue;
					}
					int row = this.dgvShares.Rows.Add(share.sharename, share.category, share.usernickname, share.size, share.downloads, share.lastupdated.ToShortDateString(), share.description);
					this.dgvShares.Rows[row].Tag = share;
				}
			}
			catch (Exception ex)
			{
				ShowError(ex);
			}
		}

		private ShareData SelectedShare()
		{
			if (this.dgvShares.SelectedRows.Count == 0)
			{
				MessageBox.Show("Please select a shared game first.", this.Text);
				return null;
			}
			// Also null, with no message, if the row's Tag is not a ShareData.
			return this.dgvShares.SelectedRows[0].Tag as ShareData;
		}

		private void Download()
		{
			ShareData share = SelectedShare();
			if (share == null)
			{
				return;
			}
			using (SaveFileDialog dialog = new SaveFileDialog { FileName = share.sharename, Filter = "All Files|*.*" })
			{
				if (dialog.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				try
				{
					// The whole share is held in memory before it is written.
					File.WriteAllBytes(dialog.FileName, new CheckUpdates().DownloadShare(share.index));
				}
				catch (Exception ex)
				{
					ShowError(ex);
					return;
				}
			}
			RefreshList();
		}

		private void Upload()
		{
			using (OpenFileDialog dialog = new OpenFileDialog { Filter = "All Files|*.*" })
			{
				if (dialog.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				try
				{
					byte[] data = File.ReadAllBytes(dialog.FileName);
					ShareData share = new ShareData();
					share.useremail = this.txtEmail.Text;
					share.usernickname = this.txtNickname.Text;
					// A blank share name falls back to the file's name without its extension, e.g.
					// C:\Games\castle.rag becomes castle.
					share.sharename = this.txtShareName.Text != string.Empty ? this.txtShareName.Text : Path.GetFileNameWithoutExtension(dialog.FileName);
					share.category = this.txtCategory.Text;
					share.bexplicit = this.chkExplicit.Checked;
					share.description = this.txtDescription.Text;
					share.size = data.Length;
					share.lastupdated = DateTime.Now;
					// The password goes to the service alongside the share, not inside ShareData.
					new CheckUpdates().UploadShare(share, data, this.txtPassword.Text);
				}
				catch (Exception ex)
				{
					ShowError(ex);
					return;
				}
			}
			RefreshList();
		}

		private void Remove()
		{
			ShareData share = SelectedShare();
			if (share == null)
			{
				return;
			}
			try
			{
				// The share is named by its index; the email and password come from the Your share
				// fields.
				new CheckUpdates().RemoveShare(share.index, this.txtEmail.Text, this.txtPassword.Text);
			}
			catch (Exception ex)
			{
				ShowError(ex);
				return;
			}
			RefreshList();
		}

		private void ShowError(Exception ex)
		{
			MessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
