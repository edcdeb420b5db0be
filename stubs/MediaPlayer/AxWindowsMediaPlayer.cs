// Stand-in for the Windows Media Player ActiveX control, which exists only on Windows. It is a
// player device that plays nothing: it records the file it is given and its volume, and reports
// its play state through PlayStateChange as the real control does (setting URL starts playing,
// an empty URL stops). EndOfMedia() makes the current track end (MediaEnded, then Stopped), as
// the real control does at the end of a file. A mouse press on it raises MouseDownEvent.
using System;
using System.Windows.Forms;
using WMPLib;

namespace AxWMPLib
{
	public class _WMPOCXEvents_PlayStateChangeEvent
	{
		public int newState;

		public _WMPOCXEvents_PlayStateChangeEvent(int newState)
		{
			this.newState = newState;
		}
	}

	public class _WMPOCXEvents_MouseDownEvent
	{
		public short nButton;
		public int fX;
		public int fY;

		public _WMPOCXEvents_MouseDownEvent(short nButton, int fX, int fY)
		{
			this.nButton = nButton;
			this.fX = fX;
			this.fY = fY;
		}
	}

	public delegate void _WMPOCXEvents_PlayStateChangeEventHandler(object sender, _WMPOCXEvents_PlayStateChangeEvent e);

	public delegate void _WMPOCXEvents_MouseDownEventHandler(object sender, _WMPOCXEvents_MouseDownEvent e);

	public class AxWindowsMediaPlayer : Control
	{
		private string url = "";

		public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;

		public event _WMPOCXEvents_MouseDownEventHandler MouseDownEvent;

		public AxWindowsMediaPlayer()
		{
			Ctlcontrols = new PlayerControls(this);
			settings = new PlayerSettings();
		}

		public PlayerControls Ctlcontrols { get; private set; }

		public PlayerSettings settings { get; private set; }

		public WMPPlayState playState { get; private set; }

		/// <summary>The file being played; setting it plays it, null or "" stops.</summary>
		public string URL
		{
			get { return url; }
			set
			{
				url = value ?? "";
				SetState(url == "" ? WMPPlayState.wmppsStopped : WMPPlayState.wmppsPlaying);
			}
		}

		/// <summary>Ends the current track as the real player does at the end of a file.</summary>
		public void EndOfMedia()
		{
			SetState(WMPPlayState.wmppsMediaEnded);
			SetState(WMPPlayState.wmppsStopped);
		}

		private void SetState(WMPPlayState state)
		{
			playState = state;
			if (PlayStateChange != null)
			{
				PlayStateChange(this, new _WMPOCXEvents_PlayStateChangeEvent((int)state));
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (MouseDownEvent != null)
			{
				short button = (short)(e.Button == MouseButtons.Right ? 2 : e.Button == MouseButtons.Middle ? 4 : 1);
				MouseDownEvent(this, new _WMPOCXEvents_MouseDownEvent(button, e.X, e.Y));
			}
		}

		public class PlayerControls
		{
			private readonly AxWindowsMediaPlayer player;

			internal PlayerControls(AxWindowsMediaPlayer player)
			{
				this.player = player;
			}

			public void play()
			{
				if (player.url != "")
				{
					player.SetState(WMPPlayState.wmppsPlaying);
				}
			}

			public void stop()
			{
				player.SetState(WMPPlayState.wmppsStopped);
			}
		}

		public class PlayerSettings
		{
			private int vol = 50;

			/// <summary>0 to 100.</summary>
			public int volume
			{
				get { return vol; }
				set { vol = Math.Max(0, Math.Min(100, value)); }
			}
		}
	}
}
