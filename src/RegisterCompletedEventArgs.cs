/*
 * Carries the outcome of an async Register call: Result throws first if the call failed or was
 * cancelled, then returns element 0 of the stored results as a RegData.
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
	public class RegisterCompletedEventArgs : AsyncCompletedEventArgs
	{
		public RegData Result
		{
			get
			{
				base.RaiseExceptionIfNecessary();
				return (RegData)this.results[0];
			}
		}

		internal RegisterCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
		{
			this.results = results;
		}

		private object[] results;
	}
}
