using System;

namespace RagsLib
{
	/// <summary>A named text value that a game attaches to rooms, objects, characters and so on.</summary>
	[Serializable]
	public class CustomProperty
	{
		public string Name = "";
		public string Value = "";
	}
}
