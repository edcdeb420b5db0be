// Replacement for the one type the program used from Microsoft.JScript (a .NET Framework-only
// engine): the array an evaluated JavaScript expression hands back. Rags.MathEval fills it from
// the Jint result; nested arrays are nested ArrayObjects (2-D data).
namespace Microsoft.JScript
{
	public class ArrayObject
	{
		private readonly object[] items;

		public ArrayObject(object[] items)
		{
			this.items = items;
		}

		public object length
		{
			get { return items.Length; }
		}

		public object this[int index]
		{
			get { return items[index]; }
		}

		// As JavaScript shows an array: its elements joined by commas.
		public override string ToString()
		{
			return string.Join(",", items);
		}
	}
}
