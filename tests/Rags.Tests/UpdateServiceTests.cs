/*
 * Exercises the program's SOAP client CheckUpdates and the main form's update and share features
 * against a ShareService on a free loopback port that keeps its shares in a per-test temporary
 * folder. Each test instance starts a service that reports the library's own version and points
 * the program's web-service setting at it. Dispose restores that setting, stops the service and
 * deletes the folder. Tests that need a newer version start a second service in a using block, and
 * form tests run inside FormHarness.Run with dialog answers queued before the action that shows
 * them.
 */
using System;
using System.IO;
using System.Linq;
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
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
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own folder, and
		/// Dispose deletes it with its contents.
		/// </summary>
		private readonly string folder = Path.Combine(Path.GetTempPath(), "rags-shares-" + Guid.NewGuid().ToString("N"));
		private readonly ShareService service;
		/// <summary>
		/// Field initialisers run before the constructor body, so this holds the setting's value
		/// from before Start overwrites it, and Dispose can put it back.
		/// </summary>
		private readonly string setting = Setting;

		public UpdateServiceTests()
		{
			service = Start(RagsLib.Game.ObjectVersionNumber); // no update question unless a test starts a newer one
		}

		// A service on a free local port; the program's own CheckUpdates() reads the setting, so it is pointed there.
		private ShareService Start(string version)
		{
			// Binding to port 0 makes the system choose a free port; the listener is then stopped
			// so the service can bind that same port.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			ShareService started = new ShareService(port, version, folder);
			started.Start();
			// Any CheckUpdates client created afterwards talks to the service started most
			// recently.
			Setting = started.Url;
			return started;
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
			// The settings class is internal to the program, so its static Default instance is
			// fetched by reflection.
			get { return (SettingsBase)typeof(frmMain).Assembly.GetType("Rags.Properties.Settings").GetProperty("Default").GetValue(null); }
		}

		private static ShareData Share(string email, string name)
		{
			// Only the email and share name vary, so tests can compare the other fields with fixed
			// values.
			return new ShareData { useremail = email, usernickname = "nick", sharename = name, category = "Fantasy", bexplicit = true, description = "A short game.", lastupdated = DateTime.Now };
		}

		[Fact]
		public void CheckVersionGivesTheVersionTheServiceWasStartedWith()
		{
			// This service gets its own port and becomes the one the setting names, so
			// CheckVersion returns its version.
			using (Start("2.5.0.0"))
			{
				Assert.Equal("2.5.0.0", new CheckUpdates().CheckVersion());
			}
		}

		[Fact]
		public void ASharedGameIsUploadedListedDownloadedAndRemoved()
		{
			CheckUpdates client = new CheckUpdates();
			// The bytes include 0 and 255 to show that the data passes through the service
			// unchanged.
			byte[] data = { 1, 2, 3, 0, 255 };
			client.UploadShare(Share("me@example.com", "Cave"), data, "secret");

			ShareData listed = Assert.IsType<ShareData>(Assert.Single(client.GetShareDataSummary()));
			Assert.Equal("Cave", listed.sharename);
			Assert.Equal("me@example.com", listed.useremail);
			Assert.Equal("nick", listed.usernickname);
			Assert.Equal("Fantasy", listed.category);
			Assert.True(listed.bexplicit);
			Assert.Equal("A short game.", listed.description);
			// The size is the length of the uploaded array, which is 5 bytes.
			Assert.Equal(5, listed.size);
			Assert.Equal(0, listed.downloads);

			Assert.Equal(data, client.DownloadShare(listed.index));
			// Each download raises the share's download count, here from 0 to 1.
			Assert.Equal(1, ((ShareData)client.GetShareDataSummary()[0]).downloads);

			client.RemoveShare(listed.index, "me@example.com", "secret");
			Assert.Empty(client.GetShareDataSummary());
			// Once the share is removed, its index no longer downloads, and the service answers
			// with a SOAP fault.
			Assert.Throws<SoapException>(() => client.DownloadShare(listed.index));
		}

		[Fact]
		public void AShareIsRemovedOnlyWithItsUploadersEmailAndPassword()
		{
			CheckUpdates client = new CheckUpdates();
			client.UploadShare(Share("me@example.com", "Cave"), new byte[] { 7 }, "secret");
			int index = ((ShareData)client.GetShareDataSummary()[0]).index;
			// A wrong password is refused with a message that names the uploader, a wrong email is
			// refused too, and in both cases the share stays listed.
			Assert.Contains("uploader", Assert.Throws<SoapException>(() => client.RemoveShare(index, "me@example.com", "wrong")).Message);
			Assert.Throws<SoapException>(() => client.RemoveShare(index, "you@example.com", "secret"));
			Assert.Single(client.GetShareDataSummary());
		}

		[Fact]
		public void RegisterIsRefused()
		{
			Assert.Throws<SoapException>(() => new CheckUpdates().Register("key", "me@example.com", "name"));
		}

		private const string Key = "HKEY_CURRENT_USER\\Software\\Rags";

		[Fact]
		public void ANewerVersionIsOfferedAtStartUnlessTheOptionsItemSwitchedTheCheckOff()
		{
			using (Start("2.5.0.0"))
			FormHarness.Run(() =>
			{
				Registry.SetValue(Key, "CheckForUpdates", "true"); // under the harness's home
				using (FormHarness h = new FormHarness())
				{
					h.Answer(DialogResult.No); // Yes would start a browser on the download page
					// The check runs when the form starts, so messages are pumped for up to 5
					// seconds until a dialog appears.
					h.Pump(5000, () => h.Dialogs.Count > 0);
					Assert.Contains("newer version", Assert.Single(h.Dialogs));
					// The click handler is called directly with a null sender; it switches the
					// check off and stores "false" under Key.
					h.Call("menuItemCheckUpdates_Click", null, EventArgs.Empty);
					Assert.False(h.Get<MenuItem>("menuItemCheckUpdates").Checked);
					Assert.Equal("false", Registry.GetValue(Key, "CheckForUpdates", null));
				}
				// A new form reads the stored "false", so it makes no check and shows no dialog
				// within the 2.5 seconds.
				using (FormHarness h = new FormHarness())
				{
					h.Pump(2500);
					Assert.Empty(h.Dialogs);
					Assert.False(h.Get<MenuItem>("menuItemCheckUpdates").Checked);
					h.Call("menuItemCheckUpdates_Click", null, EventArgs.Empty);
					Assert.True(h.Get<MenuItem>("menuItemCheckUpdates").Checked);
					Assert.Equal("true", Registry.GetValue(Key, "CheckForUpdates", null));
				}
			});
		}

		[Fact]
		public void NoQuestionWhenTheServiceHasNoNewerVersion()
		{
			StringWriter log = new StringWriter();
			// The service may write its log from another thread, so the writer is synchronised;
			// the log shows the version check reached the service even though no question was
			// shown.
			service.Log = TextWriter.Synchronized(log);
			FormHarness.Run(() =>
			{
				Registry.SetValue(Key, "CheckForUpdates", "true");
				using (FormHarness h = new FormHarness())
				{
					h.Pump(2500);
					Assert.Contains("CheckVersion: ok", log.ToString());
					Assert.Empty(h.Dialogs);
				}
			});
		}

		[Fact]
		public void TheShareGamesItemListsTheSharesAndRemovesOnesOwn()
		{
			new CheckUpdates().UploadShare(Share("me@example.com", "Cave"), new byte[] { 7 }, "secret");
			FormHarness.Run(() =>
			{
				using (FormHarness h = new FormHarness())
				{
					string listed = null;
					int left = -1;
					// This callback runs on the modal share dialog: it records the first row,
					// fills in the uploader's email and password, removes the share, counts the
					// rows that are left and closes the dialog with OK.
					h.Answer(f =>
					{
						DataGridView grid = Find<DataGridView>(f, c => true);
						// Cells 0 and 2 hold the share name and nickname, which gives "Cave|nick".
						listed = grid.Rows[0].Cells[0].Value + "|" + grid.Rows[0].Cells[2].Value;
						// The email box is picked by its position: the text box at Y 20 with its
						// left edge below 200.
						Find<TextBox>(f, c => c.Location.Y == 20 && c.Left < 200).Text = "me@example.com";
						Find<TextBox>(f, c => c.UseSystemPasswordChar).Text = "secret";
						Find<Button>(f, c => c.Text == "Remove selected share").PerformClick();
						left = grid.Rows.Count;
						return DialogResult.OK;
					});
					h.Call("menuItemShare_Click", null, EventArgs.Empty);
					Assert.Equal("Cave|nick", listed);
					Assert.Equal(0, left);
					Assert.Empty(new CheckUpdates().GetShareDataSummary());
				}
			});
		}

		[Fact]
		public void TheShareDialogUploadsDownloadsAndShowsTheServicesRefusal()
		{
			string game = Path.Combine(folder, "upload.rag"), copy = Path.Combine(folder, "copy.rag");
			File.WriteAllBytes(game, new byte[] { 1, 2, 3 });
			FormHarness.Run(() =>
			{
				using (FormHarness h = new FormHarness())
				using (RagsShare share = new RagsShare())
				{
					share.Show(h.Form);
					h.Pump(300);
					Find<TextBox>(share, c => c.UseSystemPasswordChar).Text = "secret";
					// AnswerFile sets the path that the next file dialog returns.
					h.AnswerFile(game);
					Find<Button>(share, c => c.Text == "Upload game file...").PerformClick();
					Assert.Equal("upload", Assert.IsType<ShareData>(Assert.Single(new CheckUpdates().GetShareDataSummary())).sharename);

					h.AnswerFile(copy);
					Find<Button>(share, c => c.Text == "Download...").PerformClick();
					Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(copy));
					// Cell 4 shows the download count, which is 1 after the single download.
					Assert.Equal("1", Find<DataGridView>(share, c => true).Rows[0].Cells[4].Value.ToString());

					// The earlier dialogs are cleared so that the refusal is the only entry
					// checked.
					h.Dialogs.Clear();
					Find<TextBox>(share, c => c.UseSystemPasswordChar).Text = "wrong";
					Find<Button>(share, c => c.Text == "Remove selected share").PerformClick();
					Assert.Contains("uploader", Assert.Single(h.Dialogs));
					Assert.Single(new CheckUpdates().GetShareDataSummary());
				}
			});
		}

		private static T Find<T>(Control parent, Func<T, bool> match) where T : Control
		{
			foreach (Control c in parent.Controls)
			{
				// The search is depth-first in Controls order: a control of type T that matches
				// the predicate is returned, otherwise its children are searched; null means no
				// match anywhere.
				T found = c as T != null && match((T)c) ? (T)c : Find(c, match);
				if (found != null) return found;
			}
			return null;
		}
	}
}
