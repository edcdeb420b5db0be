/*
 * Builds a small fixed dialog whose label names the program and shows Game.ObjectVersionNumber,
 * the game version it plays and saves. The dialog has a single OK button.
 */
using System.Drawing;
using System.Windows.Forms;
using RagsLib;

namespace Rags
{
	/// <summary>Help → About: what the program is and the game version it plays and saves.</summary>
	public class AboutBox : Form
	{
		public AboutBox()
		{
			this.Text = "About";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(340, 130);

			Label label = new Label
			{
				Text = "Rags\r\nA player for text-and-picture adventure games.\r\n\r\nGame version: " + Game.ObjectVersionNumber,
				Location = new Point(15, 15),
				Size = new Size(310, 70)
			};
			Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(250, 95), Size = new Size(75, 25) };

			this.Controls.AddRange(new Control[] { label, btnOK });
			this.AcceptButton = btnOK;
			// The OK button is also the CancelButton, so Escape closes the dialog with OK, just as
			// Enter does.
			this.CancelButton = btnOK;
		}
	}
}
