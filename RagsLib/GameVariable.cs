using System;
using System.Collections;
using System.Collections.Generic;

namespace RagsLib
{
	/// <summary>
	/// A game variable: a number (dNumType), a string (sString) or a date (dtDateTime), or an
	/// array of them in VarArray (1-D: double, string or DateTime items; 2-D: each item an
	/// ArrayList of strings). Only library types, primitives, string, DateTime and ArrayList may
	/// be reachable from here, because exported variables are read back through a binder that
	/// allows nothing else.
	/// </summary>
	[Serializable]
	public class GameVariable
	{
		/// <summary>
		/// The kind of value: a number, a string or a date, an array of one of them, or
		/// DateTimeNow.
		/// </summary>
		public enum VarType
		{
			DOUBLE,
			DOUBLE_ARRAY,
			STRING,
			STRING_ARRAY,
			DATETIME,
			DATETIME_ARRAY,
			/// <summary>A date that stands for "now"; the debug window lists no row for it.</summary>
			DateTimeNow
		}

		public string varname = "";
		public VarType vartype;
		public string sString = "";
		public double dNumType;
		public DateTime dtDateTime;
		/// <summary>Lower bound as text; goes through text replacement, so it may name a variable.</summary>
		public string dMin = "0";
		/// <summary>Upper bound as text; goes through text replacement, so it may name a variable.</summary>
		public string dMax = "0";
		/// <summary>Keep numeric results within [dMin, dMax].</summary>
		public bool bEnforceRestrictions;
		public ArrayList VarArray = new ArrayList();
		public List<CustomProperty> CustomProperties = new List<CustomProperty>();

		/// <summary>Copies the value a saved game holds for this variable.</summary>
		public void UpdateFromSave(GameVariable saved)
		{
			sString = saved.sString;
			dNumType = saved.dNumType;
			dtDateTime = saved.dtDateTime;
			VarArray = saved.VarArray;
			Game.CopyPropertyValues(CustomProperties, saved.CustomProperties);
		}
	}
}
