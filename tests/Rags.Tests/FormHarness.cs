using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rags.Tests
{
	/// <summary>
	/// Runs the program's main form the way Main does, on one long-lived UI thread, for the tests
	/// of the program's jobs. Modal dialogs are answered by the test: each one shown is handed to
	/// the next queued answer (or closed with Cancel), and its text is kept in Dialogs.
	/// </summary>
	internal sealed class FormHarness : IDisposable
	{
		private static readonly BlockingCollection<System.Action> work = new BlockingCollection<System.Action>();
		public static readonly string Home = Path.Combine(Path.GetTempPath(), "rags-test-home-" + Guid.NewGuid().ToString("N"));

		static FormHarness()
		{
			// The player keeps its registry values and RagsConfig.xml under the user's folders.
			Directory.CreateDirectory(Home);
			Environment.SetEnvironmentVariable("HOME", Home);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Home, ".config"));
			// Mono read the registry's folder from the home it had at start: point it at Home too.
			FieldInfo store = typeof(object).Assembly.GetType("Microsoft.Win32.KeyHandler").GetField("user_store", BindingFlags.NonPublic | BindingFlags.Static);
			store.SetValue(null, Path.Combine(Home, ".mono/registry"));
			Thread ui = new Thread(() => { foreach (System.Action a in work.GetConsumingEnumerable()) a(); });
			ui.IsBackground = true;
			ui.SetApartmentState(ApartmentState.STA);
			ui.Start();
		}

		/// <summary>Runs body on the UI thread and waits for it, passing on its exception.</summary>
		public static void Run(System.Action body)
		{
			Exception failure = null;
			using (ManualResetEventSlim done = new ManualResetEventSlim())
			{
				work.Add(() => { try { body(); } catch (Exception e) { failure = e; } finally { done.Set(); } });
				done.Wait();
			}
			if (failure != null) throw new Exception(failure.Message, failure);
		}

		public readonly frmMain Form;
		public readonly List<string> Dialogs = new List<string>();
		public readonly List<string> StartDialogs;
		private readonly Dictionary<Form, DateTime> opened = new Dictionary<Form, DateTime>();
		private readonly Queue<Func<Form, DialogResult>> answers = new Queue<Func<Form, DialogResult>>();
		private readonly System.Windows.Forms.Timer watcher = new System.Windows.Forms.Timer { Interval = 30 };

		public FormHarness()
		{
			watcher.Tick += delegate { AnswerDialogs(); };
			watcher.Start();
			Form = new frmMain();
			Form.Show();
			Pump(300);
			// The test host's own arguments stand where a game file would: the start's message is kept apart.
			StartDialogs = new List<string>(Dialogs);
			Dialogs.Clear();
		}

		/// <summary>The next modal dialog is answered by answer (which may fill it in first).</summary>
		public void Answer(Func<Form, DialogResult> answer) { answers.Enqueue(answer); }

		public void Answer(DialogResult result) { Answer(f => result); }

		/// <summary>The next dialog, a file dialog, is answered with fileName through its own Open/Save button.</summary>
		public void AnswerFile(string fileName)
		{
			Answer(f =>
			{
				// A file dialog's form answered as a user does: the name typed into its box, Open/Save clicked.
				object dialog = f.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
				Func<string, Control> field = name => (Control)typeof(FileDialog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
				field("fileNameComboBox").Text = fileName;
				((Button)field("openSaveButton")).PerformClick();
				return f.DialogResult;
			});
		}

		private void AnswerDialogs()
		{
			foreach (Form f in new List<Form>(Application.OpenForms.Count > 0 ? Cast(Application.OpenForms) : new List<Form>()))
			{
				if (f == Form || !f.Modal || !f.Visible) continue;
				// Mono's file dialogs fill their folder view on a thread of their own; closed at once,
				// they can deadlock with it. Answer them after a moment, as a person would.
				FieldInfo owner = f.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance);
				if (owner != null && owner.GetValue(f) is FileDialog)
				{
					if (!opened.ContainsKey(f)) opened[f] = DateTime.Now;
					if (DateTime.Now - opened[f] < TimeSpan.FromSeconds(1)) continue;
				}
				FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
				Dialogs.Add(text != null ? (string)text.GetValue(f) : f.GetType().Name + ":" + f.Text);
				f.DialogResult = answers.Count > 0 ? answers.Dequeue()(f) : DialogResult.Cancel;
			}
		}

		private static List<Form> Cast(FormCollection forms)
		{
			List<Form> list = new List<Form>();
			foreach (Form f in forms) list.Add(f);
			return list;
		}

		/// <summary>Lets the UI run for ms milliseconds, or until done holds.</summary>
		public void Pump(int ms, Func<bool> done = null)
		{
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while (DateTime.Now < end && (done == null || !done()))
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		public T Get<T>(string name)
		{
			return (T)Member(name).GetValue(Form);
		}

		public void Set(string name, object value)
		{
			Member(name).SetValue(Form, value);
		}

		public object Call(string name, params object[] args)
		{
			foreach (MethodInfo m in typeof(frmMain).GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
			{
				if (m.Name == name && m.GetParameters().Length == args.Length)
				{
					try { return m.Invoke(m.IsStatic ? null : Form, args); }
					catch (TargetInvocationException e) { throw e.InnerException; }
				}
			}
			throw new MissingMethodException(name);
		}

		private static FieldInfo Member(string name)
		{
			FieldInfo f = typeof(frmMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
			if (f == null) throw new MissingFieldException(name);
			return f;
		}

		/// <summary>The game as the command line gives it: frmMain_Shown's steps for args[1].</summary>
		public void OpenFromCommandLine(string path)
		{
			Get<Panel>("panel4").Enabled = true;
			Set("strGameFilePath", path);
			Call("LoadGame", path);
			Call("SetupStatusBarAndTimers");
			Call("RefreshStatusBar");
			Pump(100);
		}

		public string Story { get { return Get<RichTextBox>("rtMain").Text; } }

		/// <summary>Runs xdotool, the user's mouse and keyboard on the test's display; its output is redirected.</summary>
		public static Process Xdotool(string args)
		{
			return Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true });
		}

		public void Dispose()
		{
			// Closing asks to save unsaved changes: answer No so the window closes.
			answers.Clear();
			Answer(DialogResult.No);
			Form.Close();
			Pump(200);
			watcher.Dispose();
			Form.Dispose();
		}
	}
}
