/*
 * Builds a small dialog whose three public radio buttons let the caller read the chosen gender
 * after OK or Cancel closes it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Rags
{
	/// <summary>
	/// Asks for the player's gender, Male, Female or Other: OK or Cancel.
	/// </summary>
	public class GetGenderFrm : Form
	{
		/// <summary>
		/// Public so the caller can check which one is Checked; as they share one container,
		/// checking one unchecks the others.
		/// </summary>
		public RadioButton rbMale;
		public RadioButton rbFemale;
		public RadioButton rbOther;
		private Button btnOK;
		private Button btnCancel;

		public GetGenderFrm()
		{
			this.Text = "Choose your gender";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(240, 150);

			// None starts checked, and nothing stops OK in that state, so the caller may find all
			// three unchecked.
			this.rbMale = new RadioButton { Text = "Male", Location = new Point(20, 15), AutoSize = true };
			this.rbFemale = new RadioButton { Text = "Female", Location = new Point(20, 45), AutoSize = true };
			this.rbOther = new RadioButton { Text = "Other", Location = new Point(20, 75), AutoSize = true };
			this.btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(60, 112), Size = new Size(75, 25) };
			this.btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(145, 112), Size = new Size(75, 25) };

			this.Controls.AddRange(new Control[] { this.rbMale, this.rbFemale, this.rbOther, this.btnOK, this.btnCancel });
			// Enter presses OK and Escape presses Cancel.
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
		}
	}
}
