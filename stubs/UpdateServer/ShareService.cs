// Replacement for the update/share web service that `CheckUpdates` (src/CheckUpdates.cs) calls, for
// running the program and its tests on this machine: an HttpListener on http://localhost:<port>/ that
// answers SOAP 1.1 document/literal wrapped calls (namespace http://tempuri.org/, SOAPAction
// "http://tempuri.org/<operation>"). Tests can start it in-process: new ShareService(port, version,
// folder).Start(). Each share is kept in the folder as <index>.dat (the game data) and <index>.xml
// (its ShareData fields and a SHA-256 hash of the uploader's password).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;

namespace UpdateServer
{
	public class ShareService : IDisposable
	{
		private const string Tns = "http://tempuri.org/";

		private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";

		private const string XsiNs = "http://www.w3.org/2001/XMLSchema-instance";

		private const string XsdNs = "http://www.w3.org/2001/XMLSchema";

		// ShareData's elements in the order the client's class declares them (src/ShareData.cs).
		private static readonly string[] Fields = { "index", "useremail", "usernickname", "sharename", "category", "bexplicit", "size", "description", "lastupdated", "downloads" };

		private HttpListener listener;

		private Thread thread;

		public ShareService(int port, string version, string folder)
		{
			this.Port = port;
			this.Version = version;
			this.Folder = Path.GetFullPath(folder);
		}

		public int Port { get; private set; }

		/// <summary>What CheckVersion answers.</summary>
		public string Version { get; private set; }

		/// <summary>Where the shared games are kept.</summary>
		public string Folder { get; private set; }

		/// <summary>The address to give the client (the program's web-service setting).</summary>
		public string Url
		{
			get { return "http://localhost:" + this.Port + "/CheckUpdates.asmx"; }
		}

		/// <summary>When set, one line per request is written to it.</summary>
		public TextWriter Log { get; set; }

		public void Start()
		{
			Directory.CreateDirectory(this.Folder);
			HttpListener started = new HttpListener();
			started.Prefixes.Add("http://localhost:" + this.Port + "/");
			started.Start();
			this.listener = started;
			this.thread = new Thread(() => this.Serve(started));
			this.thread.IsBackground = true;
			this.thread.Start();
		}

		public void Stop()
		{
			if (this.listener == null)
			{
				return;
			}
			this.listener.Close();
			this.thread.Join();
			this.listener = null;
		}

		public void Dispose()
		{
			this.Stop();
		}

		// Requests are answered one at a time, so the share files need no locking.
		private void Serve(HttpListener from)
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = from.GetContext();
				}
				catch (Exception)
				{
					return; // closed by Stop
				}
				try
				{
					this.Answer(context);
				}
				catch (Exception e)
				{
					this.Write("(answer not sent: " + e.Message + ")");
				}
			}
		}

		private void Answer(HttpListenerContext context)
		{
			string operation = "(none)";
			byte[] answer;
			int status = 200;
			try
			{
				// Unlike an ASP.NET .asmx service, which answers a GET with an HTML help page and
				// a ?wsdl request with its WSDL, this one serves no WSDL and answers any method
				// but POST with a soap:Client fault and status 500.
				if (context.Request.HttpMethod != "POST")
				{
					throw new Fault("soap:Client", "Only SOAP 1.1 POST requests are answered here.");
				}
				XmlDocument request = new XmlDocument();
				request.PreserveWhitespace = true;
				request.Load(context.Request.InputStream);
				XmlElement call = CallElement(request);
				operation = call.LocalName;
				string action = (context.Request.Headers["SOAPAction"] ?? "").Trim('"');
				if (action != Tns + operation)
				{
					throw new Fault("soap:Client", "SOAPAction '" + action + "' does not name the operation " + operation + ".");
				}
				Action<XmlWriter> result = this.Call(call);
				answer = Envelope(w =>
				{
					w.WriteStartElement(operation + "Response", Tns);
					result(w);
					w.WriteEndElement();
				});
				this.Write(operation + ": ok");
			}
			catch (Exception e)
			{
				Fault fault = e as Fault;
				string code = fault != null ? fault.Code : (e is XmlException || e is FormatException || e is OverflowException ? "soap:Client" : "soap:Server");
				answer = Envelope(w =>
				{
					w.WriteStartElement("Fault", SoapNs);
					w.WriteElementString("faultcode", code);
					w.WriteElementString("faultstring", e.Message);
					w.WriteElementString("detail", ""); // without it the client reads a header fault
					w.WriteEndElement();
				});
				status = 500;
				this.Write(operation + ": fault " + code + ": " + e.Message);
			}
			context.Response.StatusCode = status;
			context.Response.ContentType = "text/xml; charset=utf-8";
			context.Response.ContentLength64 = answer.Length;
			context.Response.OutputStream.Write(answer, 0, answer.Length);
			context.Response.Close();
		}

		private static XmlElement CallElement(XmlDocument request)
		{
			XmlElement envelope = request.DocumentElement;
			if (envelope == null || envelope.LocalName != "Envelope" || envelope.NamespaceURI != SoapNs)
			{
				throw new Fault("soap:Client", "The request is not a SOAP 1.1 envelope.");
			}
			XmlElement body = Child(envelope, "Body", SoapNs);
			XmlElement call = body == null ? null : body.ChildNodes.OfType<XmlElement>().FirstOrDefault();
			if (call == null || call.NamespaceURI != Tns)
			{
				throw new Fault("soap:Client", "The SOAP body holds no call in namespace " + Tns + ".");
			}
			return call;
		}

		// Does the operation's work and gives back what goes inside its <...Response> element.
		private Action<XmlWriter> Call(XmlElement call)
		{
			switch (call.LocalName)
			{
				case "CheckVersion":
					return w => w.WriteElementString("CheckVersionResult", Tns, this.Version);
				case "Register":
					throw new Fault("soap:Server", "Registration is not available from this service.");
				case "GetShareDataSummary":
					return this.Summary;
				case "DownloadShare":
					{
						int index = Index(call);
						Dictionary<string, string> share = this.Load(index);
						byte[] data = File.ReadAllBytes(this.DataPath(index));
						share["downloads"] = XmlConvert.ToString(XmlConvert.ToInt32(share["downloads"]) + 1);
						this.Save(index, share);
						return w =>
						{
							w.WriteStartElement("DownloadShareResult", Tns);
							w.WriteBase64(data, 0, data.Length);
							w.WriteEndElement();
						};
					}
				case "UploadShare":
					{
						XmlElement theShare = Child(call, "TheShare", Tns);
						string theData = Text(call, "TheData");
						if (theShare == null || theData == null)
						{
							throw new Fault("soap:Client", "UploadShare needs TheShare and TheData.");
						}
						byte[] data = Convert.FromBase64String(theData);
						Dictionary<string, string> share = new Dictionary<string, string>();
						foreach (string field in Fields)
						{
							string value = Text(theShare, field);
							if (value != null)
							{
								share[field] = value;
							}
						}
						int index = this.Indexes().DefaultIfEmpty(0).Max() + 1;
						share["index"] = XmlConvert.ToString(index);
						share["size"] = XmlConvert.ToString(data.Length);
						share["lastupdated"] = XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.Local);
						share["downloads"] = "0";
						share["password"] = Hash(Text(call, "string_0"));
						File.WriteAllBytes(this.DataPath(index), data);
						this.Save(index, share);
						return w => { };
					}
				case "RemoveShare":
					{
						int index = Index(call);
						Dictionary<string, string> share = this.Load(index);
						string email;
						share.TryGetValue("useremail", out email);
						if (string.Compare(email ?? "", Text(call, "useremail") ?? "", StringComparison.OrdinalIgnoreCase) != 0 || share["password"] != Hash(Text(call, "string_0")))
						{
							throw new Fault("soap:Server", "Share " + index + " can only be removed with its uploader's email and password.");
						}
						File.Delete(this.DataPath(index));
						File.Delete(this.MetaPath(index));
						return w => { };
					}
				default:
					throw new Fault("soap:Client", "Unknown operation " + call.LocalName + ".");
			}
		}

		// <GetShareDataSummaryResult> holding one <anyType xsi:type="ShareData"> per share, without its data.
		private void Summary(XmlWriter w)
		{
			w.WriteStartElement("GetShareDataSummaryResult", Tns);
			foreach (int index in this.Indexes().OrderBy(i => i))
			{
				Dictionary<string, string> share = this.Load(index);
				w.WriteStartElement("anyType", Tns);
				w.WriteStartAttribute("type", XsiNs);
				w.WriteQualifiedName("ShareData", Tns);
				w.WriteEndAttribute();
				foreach (string field in Fields)
				{
					if (share.ContainsKey(field))
					{
						w.WriteElementString(field, Tns, share[field]);
					}
				}
				w.WriteEndElement();
			}
			w.WriteEndElement();
		}

		private IEnumerable<int> Indexes()
		{
			foreach (string path in Directory.GetFiles(this.Folder, "*.xml"))
			{
				int index;
				if (int.TryParse(Path.GetFileNameWithoutExtension(path), out index) && File.Exists(this.DataPath(index)))
				{
					yield return index;
				}
			}
		}

		private string DataPath(int index)
		{
			return Path.Combine(this.Folder, index + ".dat");
		}

		private string MetaPath(int index)
		{
			return Path.Combine(this.Folder, index + ".xml");
		}

		private Dictionary<string, string> Load(int index)
		{
			if (!File.Exists(this.MetaPath(index)) || !File.Exists(this.DataPath(index)))
			{
				throw new Fault("soap:Server", "There is no share " + index + ".");
			}
			XmlDocument meta = new XmlDocument();
			meta.PreserveWhitespace = true;
			meta.Load(this.MetaPath(index));
			return meta.DocumentElement.ChildNodes.OfType<XmlElement>().ToDictionary(e => e.LocalName, e => e.InnerText);
		}

		private void Save(int index, Dictionary<string, string> share)
		{
			using (XmlWriter w = XmlWriter.Create(this.MetaPath(index), new XmlWriterSettings { Indent = true }))
			{
				w.WriteStartElement("share");
				foreach (KeyValuePair<string, string> field in share)
				{
					w.WriteElementString(field.Key, field.Value);
				}
				w.WriteEndElement();
			}
		}

		private void Write(string line)
		{
			if (this.Log != null)
			{
				this.Log.WriteLine("UpdateServer: " + line);
			}
		}

		private static byte[] Envelope(Action<XmlWriter> body)
		{
			MemoryStream stream = new MemoryStream();
			using (XmlWriter w = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
			{
				w.WriteStartElement("soap", "Envelope", SoapNs);
				w.WriteAttributeString("xmlns", "xsi", null, XsiNs);
				w.WriteAttributeString("xmlns", "xsd", null, XsdNs);
				w.WriteStartElement("Body", SoapNs);
				body(w);
				w.WriteEndElement();
				w.WriteEndElement();
			}
			return stream.ToArray();
		}

		private static XmlElement Child(XmlElement parent, string name, string ns)
		{
			return parent.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == name && e.NamespaceURI == ns);
		}

		private static int Index(XmlElement call)
		{
			string index = Text(call, "index");
			if (index == null)
			{
				throw new Fault("soap:Client", call.LocalName + " needs an index.");
			}
			return XmlConvert.ToInt32(index);
		}

		// The text of a parameter or field element, or null when the client left it out (a null string).
		private static string Text(XmlElement parent, string name)
		{
			XmlElement element = Child(parent, name, Tns);
			return element == null ? null : element.InnerText;
		}

		private static string Hash(string password)
		{
			using (SHA256 sha = SHA256.Create())
			{
				return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? "")));
			}
		}

		private class Fault : Exception
		{
			public Fault(string code, string message) : base(message)
			{
				this.Code = code;
			}

			public string Code { get; private set; }
		}
	}
}
