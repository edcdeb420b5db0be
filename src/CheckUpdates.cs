/*
 * A SOAP client for a remote service, built on SoapHttpClientProtocol, that offers six operations,
 * each as a blocking call and as an event-based async call. The constructor reads the endpoint
 * from application settings. For each operation, the first async call creates a SendOrPostCallback
 * and stores it in that operation's field for reuse. When base.InvokeAsync completes, that
 * callback wraps the raw results in typed event args and raises the matching Completed event. The
 * Url and UseDefaultCredentials wrappers use useDefaultCredentialsSetExplicitly so that automatic
 * credential switching never overrides a choice the caller made.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Rags
{
	[DebuggerStepThrough]
	[WebServiceBinding(Name = "CheckUpdatesSoap", Namespace = "http://tempuri.org/"), XmlInclude(typeof(object[])), DesignerCategory("code"), GeneratedCode("System.Web.Services", "4.6.1586.0")]
	public class CheckUpdates : SoapHttpClientProtocol
	{
		private SendOrPostCallback checkVersionOperationCompleted;

		private SendOrPostCallback registerOperationCompleted;

		private SendOrPostCallback getShareDataSummaryOperationCompleted;

		private SendOrPostCallback downloadShareOperationCompleted;

		private SendOrPostCallback uploadShareOperationCompleted;

		private SendOrPostCallback removeShareOperationCompleted;

		/// <summary>
		/// True once UseDefaultCredentials has been assigned, or when the constructor's URL is not
		/// local; while true, the Url setter leaves credentials alone.
		/// </summary>
		private bool useDefaultCredentialsSetExplicitly;

		public CheckUpdates()
		{
			// This goes through the hiding Url setter below, not straight to base.Url.
			this.Url = global::Rags.Properties.Settings.Default.Rags_ragsgame_com_CheckUpdates;
			// For a non-local endpoint the flag is set so later Url changes never touch
			// credentials; for a local one, default credentials are turned on and the flag stays
			// false so a later move to a remote URL can turn them off.
			if (!this.IsLocalFileSystemWebService(this.Url))
			{
				this.useDefaultCredentialsSetExplicitly = true;
				return;
			}
			base.UseDefaultCredentials = true;
			this.useDefaultCredentialsSetExplicitly = false;
		}

		/// <summary>
		/// Hides the base property, so callers holding this object as SoapHttpClientProtocol bypass
		/// the credential logic below.
		/// </summary>
		public new string Url
		{
			get
			{
				return base.Url;
			}
			set
			{
				// Example: the current URL is on localhost at port 8080 and the caller never set
				// credentials; assigning a remote URL drops default credentials before the switch.
				if (this.IsLocalFileSystemWebService(base.Url) && !this.useDefaultCredentialsSetExplicitly && !this.IsLocalFileSystemWebService(value))
				{
					base.UseDefaultCredentials = false;
				}
				base.Url = value;
			}
		}

		/// <summary>
		/// Setting this marks credentials as chosen by the caller, which stops the Url setter from
		/// resetting them later.
		/// </summary>
		public new bool UseDefaultCredentials
		{
			get
			{
				return base.UseDefaultCredentials;
			}
			set
			{
				base.UseDefaultCredentials = value;
				this.useDefaultCredentialsSetExplicitly = true;
			}
		}

		public event CheckVersionCompletedEventHandler CheckVersionCompleted;

		public event RegisterCompletedEventHandler RegisterCompleted;

		public event GetShareDataSummaryCompletedEventHandler GetShareDataSummaryCompleted;

		public event DownloadShareCompletedEventHandler DownloadShareCompleted;

		public event UploadShareCompletedEventHandler UploadShareCompleted;

		public event RemoveShareCompletedEventHandler RemoveShareCompleted;

		/// <summary>
		/// Invoke returns the response parts as an object array; element 0 is the return value, and
		/// a mismatched type there throws InvalidCastException.
		/// </summary>
		[SoapDocumentMethod("http://tempuri.org/CheckVersion", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string CheckVersion()
		{
			return (string)base.Invoke("CheckVersion", new object[0])[0];
		}

		public void CheckVersionAsync()
		{
			this.CheckVersionAsync(null);
		}

		public void CheckVersionAsync(object userState)
		{
			// The callback is built on first use and reused by every later CheckVersion async
			// call.
			if (this.checkVersionOperationCompleted == null)
			{
				this.checkVersionOperationCompleted = new SendOrPostCallback(this.OnCheckVersionOperationCompleted);
			}
			base.InvokeAsync("CheckVersion", new object[0], this.checkVersionOperationCompleted, userState);
		}

		private void OnCheckVersionOperationCompleted(object arg)
		{
			// With no subscriber, the result and any error of the call are discarded.
			if (this.CheckVersionCompleted != null)
			{
				// InvokeAsync always hands its callback an InvokeCompletedEventArgs, so this cast
				// holds.
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.CheckVersionCompleted(this, new CheckVersionCompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("http://tempuri.org/Register", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public RegData Register(string string_0, string email, string string_1)
		{
			// The array order is the wire order of the request parameters and must match the
			// service's signature.
			return (RegData)base.Invoke("Register", new object[]
			{
				string_0,
				email,
				string_1
			})[0];
		}

		public void RegisterAsync(string string_0, string email, string string_1)
		{
			this.RegisterAsync(string_0, email, string_1, null);
		}

		public void RegisterAsync(string string_0, string email, string string_1, object userState)
		{
			if (this.registerOperationCompleted == null)
			{
				this.registerOperationCompleted = new SendOrPostCallback(this.OnRegisterOperationCompleted);
			}
			base.InvokeAsync("Register", new object[]
			{
				string_0,
				email,
				string_1
			}, this.registerOperationCompleted, userState);
		}

		private void OnRegisterOperationCompleted(object arg)
		{
			if (this.RegisterCompleted != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.RegisterCompleted(this, new RegisterCompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("http://tempuri.org/GetShareDataSummary", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public object[] GetShareDataSummary()
		{
			// The element types in this array are decided by the XML deserializer; callers must
			// cast each element themselves.
			return (object[])base.Invoke("GetShareDataSummary", new object[0])[0];
		}

		public void GetShareDataSummaryAsync()
		{
			this.GetShareDataSummaryAsync(null);
		}

		public void GetShareDataSummaryAsync(object userState)
		{
			if (this.getShareDataSummaryOperationCompleted == null)
			{
				this.getShareDataSummaryOperationCompleted = new SendOrPostCallback(this.OnGetShareDataSummaryOperationCompleted);
			}
			base.InvokeAsync("GetShareDataSummary", new object[0], this.getShareDataSummaryOperationCompleted, userState);
		}

		private void OnGetShareDataSummaryOperationCompleted(object arg)
		{
			if (this.GetShareDataSummaryCompleted != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.GetShareDataSummaryCompleted(this, new GetShareDataSummaryCompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		/// <summary>
		/// The response element is base64 text that the serializer decodes into the returned byte
		/// array.
		/// </summary>
		[SoapDocumentMethod("http://tempuri.org/DownloadShare", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement(DataType = "base64Binary")]
		public byte[] DownloadShare(int index)
		{
			// The int is boxed into the argument array; the service returns null or bytes under
			// element 0.
			return (byte[])base.Invoke("DownloadShare", new object[]
			{
				index
			})[0];
		}

		public void DownloadShareAsync(int index)
		{
			this.DownloadShareAsync(index, null);
		}

		public void DownloadShareAsync(int index, object userState)
		{
			if (this.downloadShareOperationCompleted == null)
			{
				this.downloadShareOperationCompleted = new SendOrPostCallback(this.OnDownloadShareOperationCompleted);
			}
			base.InvokeAsync("DownloadShare", new object[]
			{
				index
			}, this.downloadShareOperationCompleted, userState);
		}

		private void OnDownloadShareOperationCompleted(object arg)
		{
			if (this.DownloadShareCompleted != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.DownloadShareCompleted(this, new DownloadShareCompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		/// <summary>
		/// TheData travels as base64; the operation has no return value, so the result array from
		/// Invoke is ignored.
		/// </summary>
		[SoapDocumentMethod("http://tempuri.org/UploadShare", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public void UploadShare(ShareData TheShare, [XmlElement(DataType = "base64Binary")] byte[] TheData, string string_0)
		{
			base.Invoke("UploadShare", new object[]
			{
				TheShare,
				TheData,
				string_0
			});
		}

		public void UploadShareAsync(ShareData TheShare, byte[] TheData, string string_0)
		{
			this.UploadShareAsync(TheShare, TheData, string_0, null);
		}

		public void UploadShareAsync(ShareData TheShare, byte[] TheData, string string_0, object userState)
		{
			if (this.uploadShareOperationCompleted == null)
			{
				this.uploadShareOperationCompleted = new SendOrPostCallback(this.OnUploadShareOperationCompleted);
			}
			base.InvokeAsync("UploadShare", new object[]
			{
				TheShare,
				TheData,
				string_0
			}, this.uploadShareOperationCompleted, userState);
		}

		private void OnUploadShareOperationCompleted(object arg)
		{
			if (this.UploadShareCompleted != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				// No result to expose, so the plain AsyncCompletedEventArgs carries only error,
				// cancellation and user state.
				this.UploadShareCompleted(this, new AsyncCompletedEventArgs(invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("http://tempuri.org/RemoveShare", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public void RemoveShare(int index, string useremail, string string_0)
		{
			// Same parameter order rule as Register: index, useremail, then string_0.
			base.Invoke("RemoveShare", new object[]
			{
				index,
				useremail,
				string_0
			});
		}

		public void RemoveShareAsync(int index, string useremail, string string_0)
		{
			this.RemoveShareAsync(index, useremail, string_0, null);
		}

		public void RemoveShareAsync(int index, string useremail, string string_0, object userState)
		{
			if (this.removeShareOperationCompleted == null)
			{
				this.removeShareOperationCompleted = new SendOrPostCallback(this.OnRemoveShareOperationCompleted);
			}
			base.InvokeAsync("RemoveShare", new object[]
			{
				index,
				useremail,
				string_0
			}, this.removeShareOperationCompleted, userState);
		}

		private void OnRemoveShareOperationCompleted(object arg)
		{
			if (this.RemoveShareCompleted != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				// Like UploadShare, this reports only error, cancellation and user state.
				this.RemoveShareCompleted(this, new AsyncCompletedEventArgs(invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		/// <summary>
		/// Cancels a pending async call that was started with the same userState object.
		/// </summary>
		public new void CancelAsync(object userState)
		{
			base.CancelAsync(userState);
		}

		/// <summary>
		/// Returns true only for a URL whose host equals localhost case-insensitively and whose
		/// port is 1024 or higher; null and empty strings return false.
		/// </summary>
		private bool IsLocalFileSystemWebService(string url)
		{
			bool result;
			if (url == null)
			{
				result = false;
			}
			else
			{
				if (!(url == string.Empty))
				{
					// A relative or malformed string makes the Uri constructor throw
					// UriFormatException, which propagates to the caller.
					Uri uri = new Uri(url);
					// Example: localhost with port 8080 gives true, while localhost with no port
					// implies port 80 and gives false.
					if (uri.Port < 1024)
					{
						result = false;
					}
					else
					{
						result = (string.Compare(uri.Host, "localHost", StringComparison.OrdinalIgnoreCase) == 0);
					}
				}
				else
				{
					result = false;
				}
			}
			return result;
		}
	}
}
