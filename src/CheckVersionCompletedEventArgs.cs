/*
 * Carries the outcome of an async CheckVersion call: Result throws first if the call failed or was
 * cancelled, then returns element 0 of the stored results as a string.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Rags
{
	[DesignerCategory("code"), DebuggerStepThrough, GeneratedCode("System.Web.Services", "4.6.1586.0")]
	public class CheckVersionCompletedEventArgs : AsyncCompletedEventArgs
	{
		public string Result
		{
			get
			{
				base.RaiseExceptionIfNecessary();
				return (string)this.results[0];
			}
		}

		internal CheckVersionCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
		{
			this.results = results;
		}

		private object[] results;
	}
}
