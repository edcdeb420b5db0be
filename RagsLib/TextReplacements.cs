using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using RagsLib.Objects;

namespace RagsLib
{
	public partial class Game
	{
		/// <summary>
		/// Expands the tokens in a game text and returns the result.
		///
		/// Syntax (a token is text in square brackets; keywords ignore case; a token that is not
		/// recognised is left as it is; values put in are not expanded again; tokens may be nested,
		/// innermost first, e.g. [v:list([v:i])]):
		///   [v:name]         value of variable "name": its number, string or date (dates as
		///                    M/d/yyyy h:mm:ss tt); a DateTimeNow variable gives the current time.
		///   [v:name(i)]      element i of an array variable (counted from 0).
		///   [v:name(i)(j)]   element j of row i of a two-dimensional array variable.
		///   [playername]     the player's name.
		///   [input]          the input chosen or typed for the running action (AdditionalData).
		///   [loop]           the object of the current loop pass (context): an object's or a
		///                    room's name, a character's Charname, an exit's direction (North...);
		///                    left as it is when there is no loop object.
		///   [key]            any text registered by a call with a non-empty third argument:
		///                    PerformTextReplacements("[key]", null, "value") makes "[key]" stand
		///                    for "value" in every later text (a script's [key, value] pairs are
		///                    registered so). A registered text takes precedence over the keywords.
		/// </summary>
		public string PerformTextReplacements(string text, object context, string extra)
		{
			if (text == null)
			{
				return "";
			}
			if (registeredReplacements == null)
			{
				registeredReplacements = new Dictionary<string, string>();
			}
			if (!string.IsNullOrEmpty(extra))
			{
				registeredReplacements[text] = extra;
			}
			StringBuilder result = new StringBuilder(text.Length);
			Stack<int> open = new Stack<int>();
			foreach (char c in text)
			{
				if (c == '[')
				{
					open.Push(result.Length);
					result.Append(c);
				}
				else if (c == ']' && open.Count > 0)
				{
					int start = open.Pop();
					string token = result.ToString(start, result.Length - start) + "]";
					string value = ResolveToken(token, context);
					if (value == null)
					{
						result.Append(c);
					}
					else
					{
						result.Length = start;
						result.Append(value);
					}
				}
				else
				{
					result.Append(c);
				}
			}
			return result.ToString();
		}

		/// <summary>The value of one "[...]" token, or null when it is not a token.</summary>
		private string ResolveToken(string token, object context)
		{
			string value;
			if (registeredReplacements.TryGetValue(token, out value))
			{
				return value;
			}
			string inner = token.Substring(1, token.Length - 2).Trim();
			if (inner.StartsWith("v:", StringComparison.OrdinalIgnoreCase))
			{
				return VariableText(inner.Substring(2).Trim());
			}
			if (string.Equals(inner, "playername", StringComparison.OrdinalIgnoreCase))
			{
				return ThePlayer == null ? "" : ThePlayer.Name;
			}
			if (string.Equals(inner, "input", StringComparison.OrdinalIgnoreCase))
			{
				return AdditionalData ?? "";
			}
			if (string.Equals(inner, "loop", StringComparison.OrdinalIgnoreCase) && context != null)
			{
				if (context is GameObject)
				{
					return ((GameObject)context).name;
				}
				if (context is Room)
				{
					return ((Room)context).Name;
				}
				if (context is Character)
				{
					return ((Character)context).Charname;
				}
				if (context is Exit)
				{
					return ((Exit)context).Direction.ToString();
				}
				return context.ToString();
			}
			return null;
		}

		/// <summary>The text of "name", "name(i)" or "name(i)(j)", or null for an unknown variable or index.</summary>
		private string VariableText(string reference)
		{
			GameVariable variable = GetVariableByName(reference);
			if (variable == null)
			{
				return null;
			}
			List<int> indexes = new List<int>();
			int pos = reference.IndexOf('(');
			while (pos >= 0)
			{
				int end = reference.IndexOf(')', pos);
				int index;
				if (end < 0 || !int.TryParse(reference.Substring(pos + 1, end - pos - 1).Trim(), out index))
				{
					return null;
				}
				indexes.Add(index);
				pos = reference.IndexOf('(', end);
			}
			if (indexes.Count == 0)
			{
				switch (variable.vartype)
				{
					case GameVariable.VarType.DOUBLE:
					case GameVariable.VarType.DOUBLE_ARRAY:
						return variable.dNumType.ToString();
					case GameVariable.VarType.DATETIME:
					case GameVariable.VarType.DATETIME_ARRAY:
						return variable.dtDateTime.ToString(myDTFI);
					case GameVariable.VarType.DateTimeNow:
						return DateTime.Now.ToString(myDTFI);
					default:
						return variable.sString ?? "";
				}
			}
			object item = variable.VarArray;
			foreach (int index in indexes)
			{
				ArrayList list = item as ArrayList;
				if (list == null || index < 0 || index >= list.Count)
				{
					return null;
				}
				item = list[index];
			}
			if (item is DateTime)
			{
				return ((DateTime)item).ToString(myDTFI);
			}
			return item == null ? "" : item.ToString();
		}
	}
}
