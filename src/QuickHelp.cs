/*
 * Shows a fixed how-to-play text in a read-only, scrolling text box with a Close button docked
 * below it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Rags
{
	/// <summary>Help → Quick help: how to play.</summary>
	public class QuickHelp : Form
	{
		/// <summary>
		/// Headings and paragraphs end with "\r\n", the line break a multiline TextBox shows, and a
		/// blank line of two of them separates the sections.
		/// </summary>
		private const string HelpText =
			"Starting\r\n" +
			"Open a game from the File menu. The File menu also saves and loads your progress, " +
			"quick-saves and quick-loads it, restarts the game and saves the story as a transcript.\r\n\r\n" +
			"Moving\r\n" +
			"Click a button of the compass to go that way; the buttons of the second compass go up and down, " +
			"in and out. Only the ways out of the room are shown; hold the mouse over one to see where it leads.\r\n\r\n" +
			"Keys\r\n" +
			"Arrow keys: north, south, west, east.\r\n" +
			"Home / Page Up / End / Page Down: northwest, northeast, southwest, southeast.\r\n" +
			"Numeric - / +: up / down.   Insert / Delete: in / out.\r\n" +
			"Enter: continue when the story pauses.\r\n" +
			"F8 / F9: debug windows.\r\n\r\n" +
			"Doing things\r\n" +
			"Right-click an item in your inventory, an object or character in the room, the room's picture " +
			"or name, or your own portrait to see what you can do with it; double-click it for the same menu. " +
			"Some actions ask for more: type it, pick from the list, or click a choice drawn on the picture.\r\n\r\n" +
			"Options\r\n" +
			"The Options menu sets the story font, whether it overrides the game's own font, the check for " +
			"updates at start, and resets the window layout.";

		public QuickHelp()
		{
			this.Text = "Quick help";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(480, 420);

			TextBox txtHelp = new TextBox
			{
				Multiline = true,
				ReadOnly = true,
				ScrollBars = ScrollBars.Vertical,
				Dock = DockStyle.Fill,
				Text = HelpText
			};
			Button btnClose = new Button { Text = "Close", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom, Height = 30 };

			// The Fill text box is added before the Bottom button, so the button is docked first
			// and the text box takes only the space left above it; in the reverse order the text
			// would run under the button.
			this.Controls.Add(txtHelp);
			this.Controls.Add(btnClose);
			this.AcceptButton = btnClose;
			this.CancelButton = btnClose;
			// Focus starts on the button rather than in the text, so Enter closes the window at
			// once.
			this.ActiveControl = btnClose;
		}
	}
}
