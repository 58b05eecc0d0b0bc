// Stand-in for EasyMovieTexture's MediaPlayerCtrl: a video of a host-set length played by game time, with its callbacks.
using System;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public enum MEDIAPLAYER_STATE { NOT_READY, READY, END, PLAYING, PAUSED, STOPPED, ERROR }

	public enum MEDIAPLAYER_ERROR { MEDIA_ERROR_UNKNOWN, MEDIA_ERROR_IO }

	public static float HostVideoLength = 5f;
	public static bool HostLoadFails;

	public string m_strFileName;
	public bool m_bAutoPlay = true;
	public bool m_bLoop;

	public Action OnReady;
	public Action OnEnd;
	public Action OnVideoFirstFrameReady;
	public Action<MEDIAPLAYER_ERROR, MEDIAPLAYER_ERROR> OnVideoError;

	MEDIAPLAYER_STATE state = MEDIAPLAYER_STATE.NOT_READY;
	float position, length;
	bool loadPending, playOnReady, firstFrameShown;

	static MediaPlayerCtrl()
	{
		Host.OnReset += () =>
		{
			HostVideoLength = 5f;
			HostLoadFails = false;
		};
	}

	void Start()
	{
		if (m_bAutoPlay) Load(m_strFileName);
	}

	/// <summary>
	/// The name is only stored and no file is opened; length comes from HostVideoLength, not from
	/// the media as in the real player.
	/// </summary>
	public void Load(string fileName)
	{
		m_strFileName = fileName;
		state = MEDIAPLAYER_STATE.NOT_READY;
		length = HostVideoLength;
		position = 0;
		loadPending = true;
		playOnReady = m_bAutoPlay;
		firstFrameShown = false;
	}

	public void Play()
	{
		playOnReady |= loadPending;
		if (state == MEDIAPLAYER_STATE.NOT_READY || state == MEDIAPLAYER_STATE.ERROR) return;
		if (state == MEDIAPLAYER_STATE.END || state == MEDIAPLAYER_STATE.STOPPED) position = 0;
		state = MEDIAPLAYER_STATE.PLAYING;
	}

	public void Pause()
	{
		if (state == MEDIAPLAYER_STATE.PLAYING) state = MEDIAPLAYER_STATE.PAUSED;
	}

	public void Stop()
	{
		if (state != MEDIAPLAYER_STATE.NOT_READY && state != MEDIAPLAYER_STATE.ERROR) state = MEDIAPLAYER_STATE.STOPPED;
		position = 0;
	}

	public MEDIAPLAYER_STATE GetCurrentState() { return state; }
	public int GetDuration() { return (int)(length * 1000); }
	public int GetSeekPosition() { return (int)(position * 1000); }
	public void SeekTo(int milliseconds) { position = Mathf.Clamp(milliseconds / 1000f, 0, length); }

	void Update()
	{
		if (loadPending)
		{
			loadPending = false;
			// Failure comes only from HostLoadFails, so a name that matches no file still turns
			// READY.
			if (HostLoadFails)
			{
				state = MEDIAPLAYER_STATE.ERROR;
				if (OnVideoError != null) OnVideoError(MEDIAPLAYER_ERROR.MEDIA_ERROR_IO, MEDIAPLAYER_ERROR.MEDIA_ERROR_UNKNOWN);
				return;
			}
			state = MEDIAPLAYER_STATE.READY;
			if (OnReady != null) OnReady();
			if (playOnReady) Play();
		}
		if (state != MEDIAPLAYER_STATE.PLAYING) return;
		if (!firstFrameShown)
		{
			firstFrameShown = true;
			if (OnVideoFirstFrameReady != null) OnVideoFirstFrameReady();
			return;
		}
		position += Time.deltaTime;
		if (position < length - 1e-5f) return;
		if (m_bLoop)
		{
			position = 0;
			return;
		}
		position = length;
		state = MEDIAPLAYER_STATE.END;
		if (OnEnd != null) OnEnd();
	}
}
