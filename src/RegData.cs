using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Xml.Serialization;

namespace Rags
{
	[GeneratedCode("System.Xml", "4.6.1586.0"), DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://tempuri.org/"), Serializable]
	public class RegData
	{
		public int retval
		{
			get
			{
				return this.retvalField;
			}
			set
			{
				this.retvalField = value;
			}
		}

		public DateTime expire
		{
			get
			{
				return this.expireField;
			}
			set
			{
				this.expireField = value;
			}
		}

		private int retvalField;

		private DateTime expireField;
	}
}
