/*
 * Builds a fixed-size dialog centred on its parent that shows the given author and version in
 * labels and the information text in a read-only box with a vertical scroll bar. All controls are
 * laid out in the constructor at fixed pixel positions. Its single button closes the dialog with
 * OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RagsLib
{
	/// <summary>Shows the loaded game's author, version and information text.</summary>
	public class GameInfoFrm : Form
	{
		private readonly TextBox txtInformation;

		public GameInfoFrm(string author, string version, string information)
		{
			Text = "Game Information";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			// The layout fits this size: the text box ends at 62 + 190 = 252, and the button ends
			// at 262 + 26 = 288, leaving 12 pixels below it.
			ClientSize = new Size(420, 300);

			// UseMnemonic is false, so an "&" in the author or version text shows as itself and
			// does not mark an access key.
			Label lblAuthor = new Label { Text = "Author: " + author, AutoSize = true, UseMnemonic = false, Location = new Point(12, 12) };
			Label lblVersion = new Label { Text = "Version: " + version, AutoSize = true, UseMnemonic = false, Location = new Point(12, 36) };
			txtInformation = new TextBox
			{
				Text = information,
				Multiline = true,
				ReadOnly = true,
				ScrollBars = ScrollBars.Vertical,
				Location = new Point(12, 62),
				Size = new Size(396, 190)
			};
			Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(333, 262), Size = new Size(75, 26) };
			Controls.Add(lblAuthor);
			Controls.Add(lblVersion);
			Controls.Add(txtInformation);
			Controls.Add(btnOK);
			AcceptButton = btnOK;
			CancelButton = btnOK;
		}
	}
}
