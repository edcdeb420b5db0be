using Jint;
using Jint.Native;
using Microsoft.JScript;

namespace Rags
{
	/// <summary>
	/// Evaluates a JavaScript expression (with the Jint engine). The result is a double, string,
	/// bool, DateTime or null, or an ArrayObject for an array (nested for arrays of arrays). A
	/// faulty expression throws; the callers catch it.
	/// </summary>
	public static class MathEval
	{
		public static void EvaluateString(ref object result, string expr)
		{
			result = ToResult(new Engine().Evaluate(expr));
		}

		private static object ToResult(JsValue value)
		{
			if (value.IsArray())
			{
				JsArray array = value.AsArray();
				object[] items = new object[array.Length];
				for (uint i = 0; i < array.Length; i++)
				{
					items[i] = ToResult(array[i]);
				}
				return new ArrayObject(items);
			}
			if (value.IsNull() || value.IsUndefined())
			{
				return null;
			}
			if (value.IsNumber())
			{
				return value.AsNumber();
			}
			if (value.IsBoolean())
			{
				return value.AsBoolean();
			}
			if (value.IsDate())
			{
				return value.ToObject();
			}
			return value.ToString();
		}
	}
}
