using System;
using System.Drawing;
using System.Windows.Forms;
using RagsLib;

namespace Rags
{
	/// <summary>
	/// Writing to the story box. The callers end their own lines ("\r\n") and set the box's font;
	/// these only add text at the end in the given colour and style and bring it into view.
	/// </summary>
	public static class TextHandlers
	{
		public static void AddTextToRTF(ref RichTextBox rtb, ref Game game, string text, Color color, FontStyle style)
		{
			rtb.Select(rtb.TextLength, 0);
			rtb.SelectionColor = color;
			rtb.SelectionFont = new Font(rtb.Font, style);
			rtb.SelectedText = text;
			rtb.ScrollToCaret();
		}

		/// <summary>
		/// Game text in the plain story style. Text the game holds as rich text (RTF) is pasted
		/// with its own formatting.
		/// </summary>
		public static void AddTextToRTF(ref RichTextBox rtb, ref Game game, string text)
		{
			if (IsRtf(text))
			{
				rtb.Select(rtb.TextLength, 0);
				rtb.SelectedRtf = text;
				rtb.ScrollToCaret();
				return;
			}
			AddTextToRTF(ref rtb, ref game, text, Color.Black, FontStyle.Regular);
		}

		/// <summary>
		/// The text without its formatting: rich text (RTF) gives its plain text, anything else is
		/// returned as it is.
		/// </summary>
		public static string TextOnly(string text)
		{
			if (!IsRtf(text))
			{
				return text;
			}
			using (RichTextBox rtb = new RichTextBox())
			{
				rtb.Rtf = text;
				return rtb.Text;
			}
		}

		/// <summary>
		/// Where to draw img inside clientRect: as large as fits with the image's proportions kept,
		/// centred.
		/// </summary>
		public static Rectangle ScaleToFit(Rectangle clientRect, Image img)
		{
			double scale = Math.Min((double)clientRect.Width / img.Width, (double)clientRect.Height / img.Height);
			int width = (int)(img.Width * scale);
			int height = (int)(img.Height * scale);
			return new Rectangle(clientRect.X + (clientRect.Width - width) / 2, clientRect.Y + (clientRect.Height - height) / 2, width, height);
		}

		private static bool IsRtf(string text)
		{
			return text != null && text.StartsWith(@"{\rtf", StringComparison.Ordinal);
		}
	}
}
