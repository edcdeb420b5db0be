/*
 * Builds a fixed end-of-game prompt whose three buttons each close it with a different
 * DialogResult: Yes for Quit, Ignore for playing on, No for closing the game.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Rags
{
	/// <summary>
	/// Shown when the game has ended. Yes = quit the program, Ignore = play on regardless,
	/// No = close the game.
	/// </summary>
	public class EndGameDialog : Form
	{
		public EndGameDialog()
		{
			this.Text = "Game over";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			// With no control box the title bar has no close button, so the form is left through
			// its buttons or Escape.
			this.ControlBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(420, 110);

			Label label = new Label { Text = "The game has ended. What would you like to do?", Location = new Point(15, 15), Size = new Size(390, 40) };
			Button btnQuit = new Button { Text = "Quit", DialogResult = DialogResult.Yes, Location = new Point(15, 70), Size = new Size(110, 25) };
			Button btnRegardless = new Button { Text = "Play on regardless", DialogResult = DialogResult.Ignore, Location = new Point(140, 70), Size = new Size(130, 25) };
			Button btnClose = new Button { Text = "Close the game", DialogResult = DialogResult.No, Location = new Point(285, 70), Size = new Size(120, 25) };

			this.Controls.AddRange(new Control[] { label, btnQuit, btnRegardless, btnClose });
			// Escape maps to btnClose, so it reads as No, the same as choosing Close the game.
			this.CancelButton = btnClose;
		}
	}
}
