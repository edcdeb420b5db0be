using System.Threading;
using Timer = RagsLib.Timer;

namespace Rags
{
	/// <summary>
	/// One background thread of a live timer: the thread, the timer it fires and the flag that
	/// tells its loop (frmMain.RunTimerThread) to end.
	/// </summary>
	public class RagsThread
	{
		public volatile bool bTerminate;
		public Thread TheThread;
		public Timer CurTimer;

		public RagsThread(ref Thread thread, ref Timer timer)
		{
			TheThread = thread;
			CurTimer = timer;
		}
	}
}
