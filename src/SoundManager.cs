/*
 * Plays one background music track with fade-out and temporary ducking, and forwards sound effect
 * calls and the SE volume to SEManager. A BGM request starts a streamed load and a one-second fade
 * of whatever is playing. Each Update first advances the fade, and only once it reports done does
 * _PlayBGM start the new clip after its load and audio data are ready. The duck set by
 * _Mutetimeset is then eased back in MuteVolume. SEManager reads the SE volume stored here at its
 * own Awake.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {
	private static SoundManager instance;

	private const float BGM_FADE_SEC = 1.0f;

	private AudioSource m_SrcBGM;
	private struct LoadInfo {
		public int  loadID;
		public bool isLoop;
	}
	private LoadInfo m_BGMLoadInfo;
	/// <summary>
	/// Last sound ID requested through PlayBGM; it stays set after the track stops.
	/// </summary>
	private int m_PlayBGMSoundID = -1;
	public  float volumeBGM = 1.0f;
	public  float volumeSE  = 1.0f;
	/// <summary>
	/// Seconds left in the current fade; 0 means no fade is running, which lets _PlayBGM proceed.
	/// </summary>
	private float m_BGMFadeSec;
	/// <summary>
	/// Length of the current fade, used as the denominator of its progress.
	/// </summary>
	private float m_BGMFadeSecBase = BGM_FADE_SEC;
	/// <summary>
	/// Stream clip fetched once its load finishes, held until its audio data reports Loaded.
	/// </summary>
	private AudioClip m_BGMClip = null;

	//ミュート用
	float mutevolume = 1.0f;

	/// <summary>
	/// Seconds left before the duck starts easing back; 0 means easing or idle.
	/// </summary>
	float mutetime;

	//SoundManager
	public static SoundManager Instance()
	{
		return instance;
	}

	private void Awake()
	{
		if (instance == null) {
			instance = gameObject.GetComponent<SoundManager>();
		} else {
			Destroy(gameObject);
			return;
		}

		if (Instance() != this) {
			return;
		}

		m_SrcBGM = gameObject.AddComponent<AudioSource>();
		m_SrcBGM.loop = true;
		m_SrcBGM.ignoreListenerVolume = true;
		m_SrcBGM.volume = volumeBGM;
		m_BGMLoadInfo = new LoadInfo();
		m_BGMLoadInfo.loadID = -1;
		m_BGMLoadInfo.isLoop = false;
	}

	private void Update()
	{
		// A new track starts only after the fade-out reports done, so it never overlaps the old
		// one on the single source.
		if (FadeOutBGM()) {
			_PlayBGM();
		}
		MuteVolume();
	}



	/**
	 * @brief	BGM再生予約
	 * @param	id  再生する音のキー
	 * @param	is_loop	ループ再生の指定フラグ
	 */
	public static void PlayBGM(int id, bool is_loop = true)
	{
		SoundBGMMasterInfo mast = SoundDataManager.Instance().GetSoundBGMMasterInfo(id);
		if (mast == null) {
			return;
		}
		Instance()._PlayStartBGM(mast, is_loop);
	}
	/**
	 * @brief	BGM再生予約
	 * @param	key 再生する音のキー
	 * @param	is_loop	ループ再生の指定フラグ
	 */
	public static void PlayBGM(string key, bool is_loop = true)
	{
		SoundBGMMasterInfo mast = SoundDataManager.Instance().GetSoundBGMMasterInfo(key);
		if (mast == null) {
			return;
		}
		Instance()._PlayStartBGM(mast, is_loop);
	}

	public static void StopBGM(bool force=false, float fadeSec=-1)
	{
		Instance()._StopBGM(force, fadeSec);
	}

	public static void SetBGMVolume(float volume)
	{
		Instance()._SetBGMVolume(volume);
	}

	public static float GetBGMVolume()
	{
		return Instance()._GetBGMVolume();
	}
	public static int GetPlayBGMSoundID()
	{
		return Instance().m_PlayBGMSoundID;
	}

	public static bool IsPlayingBGM()
	{
		// A pending load counts as playing, so callers see true from the request onward and then
		// for as long as the source plays.
		if (Instance().m_BGMLoadInfo.loadID >= 0) {
			return true;
		}
		return Instance().m_SrcBGM.isPlaying;
	}

	public static void Mutetimeset()
	{
		Instance()._Mutetimeset();
	}

	public static void PlaySE(int id, bool is_loop = false)
	{
		SEManager.Play(id, is_loop);
	}

	public static void PlaySE(string key, bool is_loop = false)
	{
		SEManager.Play(key, is_loop);
	}

	public static void StopSE()
	{
		SEManager.Stop();
	}

	public static void SetSEVolume(float volume)
	{
		Instance()._SetSEVolume(volume);
	}

	public static float GetSEVolume()
	{
		return Instance()._GetSEVolume();
	}

	private void _PlayStartBGM(SoundBGMMasterInfo mast, bool is_loop)
	{
				// Restarts the fade at one second even mid-fade, and drops any clip fetched for an
				// earlier pending load.
				m_BGMLoadInfo.loadID = SoundLoadMgr.LoadReqStream(mast.fileName);
				m_BGMLoadInfo.isLoop = is_loop;
				m_PlayBGMSoundID = mast.soundID;
				m_BGMClip = null;
				m_BGMFadeSec = BGM_FADE_SEC;
				m_BGMFadeSecBase = BGM_FADE_SEC;
	}
	private void _PlayBGM()
	{
		if (m_BGMLoadInfo.loadID <= -1) {
			return;
		}
		if (!SoundLoadMgr.isLoaded(m_BGMLoadInfo.loadID)) {
			return;
		}
		// Fetched once, then rechecked each frame until its audio data finishes loading.
		if (m_BGMClip == null) {
			m_BGMClip = SoundLoadMgr.GetStreamClip(m_BGMLoadInfo.loadID);
		}
		if(m_BGMClip.loadState != AudioDataLoadState.Loaded){
			return;
		}

		m_SrcBGM.clip = m_BGMClip;
		m_SrcBGM.loop = m_BGMLoadInfo.isLoop;
		// Starting a track resets the source to volumeBGM, replacing any fade or duck level.
		m_SrcBGM.volume = volumeBGM;
		m_SrcBGM.Play();

		// Clearing the handle marks the request done, so later frames return early here.
		m_BGMLoadInfo.loadID = -1;
		m_BGMClip = null;
	}
	private bool FadeOutBGM()
	{
		if (m_BGMFadeSec <= 0f) {
			return true;
		}
		// With nothing playing there is nothing to fade, so a pending track may start in this same
		// frame.
		if (!m_SrcBGM.isPlaying) {
			m_BGMFadeSec = 0f;
			return true;
		}
		m_BGMFadeSec -= Time.deltaTime;
		m_BGMFadeSec = Mathf.Max(m_BGMFadeSec, 0f);
		// Lerps from the current volume rather than the starting one, so the drop compounds.
		// Example: base 1 s, volume 1 and 0.1 s frames give 0.9 after the first frame and 0.9 ×
		// 0.8 = 0.72 after the second.
		m_SrcBGM.volume = Mathf.Lerp(m_SrcBGM.volume, 0f, 1.0f - (m_BGMFadeSec / m_BGMFadeSecBase));
		// The track stops in the frame the timer hits 0; the next frame returns true.
		if (m_BGMFadeSec > 0f) {
			return false;
		}
		m_SrcBGM.Stop();
		return false;
	}
	private void _StopBGM(bool force=false, float fadeSec=-1)
	{
		// A forced stop skips the fade and detaches the clip; otherwise Update's fade ends in
		// Stop, lasting fadeSec when positive and one second otherwise.
		if (force) {
			m_SrcBGM.Stop();
			m_SrcBGM.clip = null;
		} else if (fadeSec > 0f) {
			m_BGMFadeSec = fadeSec;
			m_BGMFadeSecBase = fadeSec;
		} else {
			m_BGMFadeSec = BGM_FADE_SEC;
			m_BGMFadeSecBase = BGM_FADE_SEC;
		}
	}

	private void _SetBGMVolume(float volume)
	{
		volumeBGM = volume;
		// Takes effect at once, replacing any fade or duck level currently on the source.
		m_SrcBGM.volume = volume;
	}

	private float _GetBGMVolume()
	{
		return volumeBGM;
	}

	private void _SetSEVolume(float volume)
	{
		volumeSE = volume;
		// Forwarded to SEManager, which applies it to each of its sources.
		SEManager.SetVolume(volumeSE);
	}

	private float _GetSEVolume()
	{
		return volumeSE;
	}

	private void MuteVolume(){
		
		// After the 3 second hold, the duck factor climbs 0.01 per frame from 0.3 back to 1, about
		// 70 frames. It scales the player's volumeBGM, which it leaves as set.
		if(mutetime == 0) {
			if(mutevolume != 1f){
				mutevolume = Mathf.Min(mutevolume + 0.01f, 1f);
				m_SrcBGM.volume = mutevolume * volumeBGM;
			}else{
				mutevolume = 1f;
			}
		}else{
			mutetime -= Time.deltaTime;

			if(mutetime <= 0){
				mutetime = 0;
			}
			
		}
	}

	/// <summary>
	/// Ducks the music to 0.3 of its volume for 3 seconds; calling it again restarts both the
	/// volume and the timer.
	/// </summary>
	public void _Mutetimeset(){
		mutevolume = 0.3f;
		m_SrcBGM.volume = mutevolume * volumeBGM;
		mutetime= 3f;
	}
}
