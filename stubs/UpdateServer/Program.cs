// UpdateServer: a replacement for the update/share web service that the program's SOAP client
// `CheckUpdates` (src/CheckUpdates.cs) calls, for running the program and its tests on this machine.
// The real service can't be had here. This one listens on http://localhost:<port>/ (any path, e.g.
// /CheckUpdates.asmx) and answers the client's SOAP 1.1 document/literal calls (namespace
// http://tempuri.org/): CheckVersion gives the version it was started with, the share calls keep
// shared games in the folder it is given, Register is always refused. See ShareService.cs.
//
//   mono UpdateServer.exe --port 8737 --version 3.0.0.0 --folder /tmp/shares
using System;
using System.Threading;

namespace UpdateServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 0;
			string version = null;
			string folder = null;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--port":
						int.TryParse(args[i + 1], out port);
						break;
					case "--version":
						version = args[i + 1];
						break;
					case "--folder":
						folder = args[i + 1];
						break;
				}
			}
			if (port <= 0 || string.IsNullOrEmpty(version) || string.IsNullOrEmpty(folder))
			{
				Console.Error.WriteLine("usage: UpdateServer --port <port> --version <version reported by CheckVersion> --folder <folder for shared games>");
				return 2;
			}
			using (ShareService service = new ShareService(port, version, folder))
			{
				service.Log = Console.Out;
				service.Start();
				Console.WriteLine("UpdateServer: " + service.Url + ", version " + version + ", shares in " + service.Folder + " (Ctrl+C stops)");
				ManualResetEvent stop = new ManualResetEvent(false);
				Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e)
				{
					e.Cancel = true;
					stop.Set();
				};
				stop.WaitOne();
			}
			return 0;
		}
	}
}
