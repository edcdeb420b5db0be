/*
 * Carries the outcome of an async GetShareDataSummary call: Result throws first if the call failed
 * or was cancelled, then returns element 0 of the stored results as an object array.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Rags
{
	[DebuggerStepThrough, GeneratedCode("System.Web.Services", "4.6.1586.0"), DesignerCategory("code")]
	public class GetShareDataSummaryCompletedEventArgs : AsyncCompletedEventArgs
	{
		public object[] Result
		{
			get
			{
				base.RaiseExceptionIfNecessary();
				return (object[])this.results[0];
			}
		}

		internal GetShareDataSummaryCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
		{
			this.results = results;
		}

		private object[] results;
	}
}
