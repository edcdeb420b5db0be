using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace RagsLib
{
	/// <summary>
	/// A picture or media file of the game, with the runtime state of the picture while it is
	/// shown (layers drawn over it, choices drawn on it).
	///
	/// FileData holds the whole file as stored in the game. Whether it is a picture or a media
	/// file (audio/video) is told by the extension of TheName: .bmp, .gif, .jpg, .jpeg, .jpe,
	/// .png, .tif, .tiff, .ico, .emf, .wmf and .exif are pictures (GetTheImage gives the Image);
	/// every other name is a media file, which GetPictureByName writes to the temp folder as
	/// "gamemedia_" + TheName (so the file name ends with TheName) and returns the path of.
	/// </summary>
	[Serializable]
	public class GamePicture
	{
		private static readonly string[] PictureExtensions =
		{
			".bmp", ".gif", ".jpg", ".jpeg", ".jpe", ".png", ".tif", ".tiff", ".ico", ".emf", ".wmf", ".exif"
		};

		/// <summary>The picture's name, which is its file name (with extension).</summary>
		public string TheName = "";
		/// <summary>The file's bytes; null when the game holds no data for it.</summary>
		public byte[] FileData;
		/// <summary>Names of pictures drawn, in order, over this one.</summary>
		public List<string> LayeredImages = new List<string>();
		/// <summary>Choices drawn over the picture: the prompt at index 0, then strings, GameObjects or Characters.</summary>
		public List<object> Choices = new List<object>();
		public EnhInputData enhinputdata = new EnhInputData();

		[NonSerialized]
		private Image image;

		/// <summary>True when TheName does not have a picture extension (see the class comment).</summary>
		internal bool IsMedia()
		{
			string ext = Path.GetExtension(TheName ?? "").ToLowerInvariant();
			return Array.IndexOf(PictureExtensions, ext) < 0;
		}

		/// <summary>The picture as an Image (made once and kept), or null for media or missing data.</summary>
		public Image GetTheImage()
		{
			if (image == null && FileData != null && !IsMedia())
			{
				// GDI+ reads from the stream for the image's whole life, so the stream stays open.
				image = Image.FromStream(new MemoryStream(FileData));
			}
			return image;
		}

		/// <summary>
		/// Writes a media file to the temp folder (once) and returns its path, which ends with
		/// TheName; the program deletes "%TEMP%\*" + TheName at exit.
		/// </summary>
		internal string GetMediaPath()
		{
			string path = Path.Combine(Path.GetTempPath(), "gamemedia_" + TheName);
			if (FileData != null && !(File.Exists(path) && new FileInfo(path).Length == FileData.Length))
			{
				File.WriteAllBytes(path, FileData);
			}
			return path;
		}
	}
}
