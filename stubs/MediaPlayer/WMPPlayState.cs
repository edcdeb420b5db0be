// Part of the stand-in for the Windows Media Player control (see AxWindowsMediaPlayer.cs): its
// play states, with the values the real player reports.
namespace WMPLib
{
	public enum WMPPlayState
	{
		wmppsUndefined = 0,
		wmppsStopped = 1,
		wmppsPaused = 2,
		wmppsPlaying = 3,
		wmppsMediaEnded = 8
	}
}
