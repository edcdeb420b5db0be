/*
 * Carries the outcome of an async DownloadShare call: Result throws first if the call failed or
 * was cancelled, then returns element 0 of the stored results as a byte array.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Rags
{
	[DesignerCategory("code"), GeneratedCode("System.Web.Services", "4.6.1586.0"), DebuggerStepThrough]
	public class DownloadShareCompletedEventArgs : AsyncCompletedEventArgs
	{
		public byte[] Result
		{
			get
			{
				base.RaiseExceptionIfNecessary();
				return (byte[])this.results[0];
			}
		}

		internal DownloadShareCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
		{
			this.results = results;
		}

		private object[] results;
	}
}
