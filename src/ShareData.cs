using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Xml.Serialization;

namespace Rags
{
	[GeneratedCode("System.Xml", "4.6.1586.0"), DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://tempuri.org/"), Serializable]
	public class ShareData
	{
		public int index
		{
			get
			{
				return this.indexField;
			}
			set
			{
				this.indexField = value;
			}
		}

		public string useremail
		{
			get
			{
				return this.useremailField;
			}
			set
			{
				this.useremailField = value;
			}
		}

		public string usernickname
		{
			get
			{
				return this.usernicknameField;
			}
			set
			{
				this.usernicknameField = value;
			}
		}

		public string sharename
		{
			get
			{
				return this.sharenameField;
			}
			set
			{
				this.sharenameField = value;
			}
		}

		public string category
		{
			get
			{
				return this.categoryField;
			}
			set
			{
				this.categoryField = value;
			}
		}

		public bool bexplicit
		{
			get
			{
				return this.bexplicitField;
			}
			set
			{
				this.bexplicitField = value;
			}
		}

		public int size
		{
			get
			{
				return this.sizeField;
			}
			set
			{
				this.sizeField = value;
			}
		}

		public string description
		{
			get
			{
				return this.descriptionField;
			}
			set
			{
				this.descriptionField = value;
			}
		}

		public DateTime lastupdated
		{
			get
			{
				return this.lastupdatedField;
			}
			set
			{
				this.lastupdatedField = value;
			}
		}

		public int downloads
		{
			get
			{
				return this.downloadsField;
			}
			set
			{
				this.downloadsField = value;
			}
		}

		private int indexField;

		private string useremailField;

		private string usernicknameField;

		private string sharenameField;

		private string categoryField;

		private bool bexplicitField;

		private int sizeField;

		private string descriptionField;

		private DateTime lastupdatedField;

		private int downloadsField;
	}
}
