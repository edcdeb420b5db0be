using System;
using System.IO;
using System.Linq;
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using Microsoft.Win32;
using UpdateServer;
using Xunit;

namespace Rags.Tests
{
	/// <summary>
	/// The update check and the shared games, through the program's SOAP client CheckUpdates, against
	/// the replacement service (stubs/UpdateServer) started on a free local port.
	/// </summary>
	public class UpdateServiceTests : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "rags-shares-" + Guid.NewGuid().ToString("N"));
		private readonly ShareService service;
		private readonly string setting = Setting;

		public UpdateServiceTests()
		{
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			service = new ShareService(port, "2.5.0.0", folder);
			service.Start();
			// The program's own CheckUpdates() reads the setting: point it at this service.
			Setting = service.Url;
		}

		public void Dispose()
		{
			Setting = setting;
			service.Dispose();
			Directory.Delete(folder, true);
		}

		// The web-service setting (Properties.Settings is internal to the program).
		private static string Setting
		{
			get { return (string)Settings["Rags_ragsgame_com_CheckUpdates"]; }
			set { Settings["Rags_ragsgame_com_CheckUpdates"] = value; }
		}

		private static SettingsBase Settings
		{
			get { return (SettingsBase)typeof(frmMain).Assembly.GetType("Rags.Properties.Settings").GetProperty("Default").GetValue(null); }
		}

		private static ShareData Share(string email, string name)
		{
			return new ShareData { useremail = email, usernickname = "nick", sharename = name, category = "Fantasy", bexplicit = true, description = "A short game.", lastupdated = DateTime.Now };
		}

		[Fact]
		public void CheckVersionGivesTheVersionTheServiceWasStartedWith()
		{
			Assert.Equal("2.5.0.0", new CheckUpdates().CheckVersion());
		}

		[Fact]
		public void ASharedGameIsUploadedListedDownloadedAndRemoved()
		{
			CheckUpdates client = new CheckUpdates();
			byte[] data = { 1, 2, 3, 0, 255 };
			client.UploadShare(Share("me@example.com", "Cave"), data, "secret");

			ShareData listed = Assert.IsType<ShareData>(Assert.Single(client.GetShareDataSummary()));
			Assert.Equal("Cave", listed.sharename);
			Assert.Equal("me@example.com", listed.useremail);
			Assert.Equal("nick", listed.usernickname);
			Assert.Equal("Fantasy", listed.category);
			Assert.True(listed.bexplicit);
			Assert.Equal("A short game.", listed.description);
			Assert.Equal(5, listed.size);
			Assert.Equal(0, listed.downloads);

			Assert.Equal(data, client.DownloadShare(listed.index));
			Assert.Equal(1, ((ShareData)client.GetShareDataSummary()[0]).downloads);

			client.RemoveShare(listed.index, "me@example.com", "secret");
			Assert.Empty(client.GetShareDataSummary());
			Assert.Throws<SoapException>(() => client.DownloadShare(listed.index));
		}

		[Fact]
		public void AShareIsRemovedOnlyWithItsUploadersEmailAndPassword()
		{
			CheckUpdates client = new CheckUpdates();
			client.UploadShare(Share("me@example.com", "Cave"), new byte[] { 7 }, "secret");
			int index = ((ShareData)client.GetShareDataSummary()[0]).index;
			Assert.Contains("uploader", Assert.Throws<SoapException>(() => client.RemoveShare(index, "me@example.com", "wrong")).Message);
			Assert.Throws<SoapException>(() => client.RemoveShare(index, "you@example.com", "secret"));
			Assert.Single(client.GetShareDataSummary());
		}

		[Fact]
		public void RegisterIsRefused()
		{
			Assert.Throws<SoapException>(() => new CheckUpdates().Register("key", "me@example.com", "name"));
		}
	}
}
