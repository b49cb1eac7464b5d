/*
 * Plays sound effects through a fixed pool of 57 AudioSources on one object, one source per
 * distinct sound ID. Callers resolve an ID or key to master info. LoadReq then claims a slot,
 * starts an asset load and records a play request, and Update later attaches the loaded clip and
 * plays pending requests. Awake must run after SoundManager's instance exists, because it reads
 * the SE volume from it. Each slot index addresses the same entry in all four per-slot arrays.
 */
using UnityEngine;

public class SEManager : MonoBehaviour {
	private static SEManager instance;

	/// <summary>
	/// Caps how many distinct effects can be loaded at once; once every slot holds a load, a
	/// request for a new sound finds no slot and is dropped.
	/// </summary>
	private const int SE_SOURCE_NUM = 57;

	private AudioSource[] m_Src;
	private struct LoadInfo {
		public int  loadID;
		public bool isLoop;
	}
	/// <summary>
	/// Per-slot load handle; a loadID below 0 marks the slot free.
	/// </summary>
	private LoadInfo[] m_LoadInfo;

	// 親(SoundManager.cs)みたいに独立したクラスはつくらず, 一時shortcutとしてこちらでSE全般管理
	private string[] commonSE = new string[]{"BUTTON_MAIN", "BUTTON_TAB"};

	// 0 : No play request
	// 1 or more : Play requested
	private int[] m_PlayReq;
	/// <summary>
	/// Sound ID owning each slot, which LoadReq matches to reuse an existing load instead of
	/// claiming a new slot.
	/// </summary>
	private int[] m_SoundID;

	private bool m_Initialize = false;
	public  float volume = 1.0f;
	/// <summary>
	/// Set after the first Update, so the common effects are requested only once.
	/// </summary>
	private bool commonLoad = false;

	//SEManager
	public static SEManager Instance()
	{
		return instance;
	}

	public static void Initialize()
	{
		// Only stops playback; slots and their loads stay, so later plays of the same sounds reuse
		// them.
		Stop();
	}

	public static void Play(int id, bool is_loop = false)
	{
		SoundSEMasterInfo mast = SoundDataManager.Instance().GetSoundSEMasterInfo(id);
		if (mast == null) {
			return;
		}
		Instance().PlayReq(mast, is_loop);
	}

	public static void Play(string key, bool is_loop = false)
	{
		SoundSEMasterInfo mast = SoundDataManager.Instance().GetSoundSEMasterInfo(key);
		if (mast == null) {
			return;
		}
		Instance().PlayReq(mast, is_loop);
	}

	public static void Stop()
	{
		Instance()._Stop();
	}

	public static void SetVolume(float volume)
	{
		Instance()._SetVolume(volume);
	}

	private void Awake()
	{
		if (instance == null) {
			instance = gameObject.GetComponent<SEManager>();
		} else {
			Destroy(gameObject);
			return;
		}

		if (Instance() != this) {
			Destroy(this);
			return;
		}

		// Requires SoundManager's instance to exist already, since GetSEVolume reads through it.
		volume = SoundManager.GetSEVolume();
		m_Src = new AudioSource[SE_SOURCE_NUM];
		m_LoadInfo = new LoadInfo[SE_SOURCE_NUM];
		m_SoundID = new int[SE_SOURCE_NUM];
		m_PlayReq = new int[SE_SOURCE_NUM];
		for (int i = 0; i < SE_SOURCE_NUM; i++) {
			m_Src[i] = gameObject.AddComponent<AudioSource>();
			m_Src[i].loop = false;
			m_Src[i].playOnAwake = false;
			// Sources ignore the listener volume, so only the volume set here and by SetVolume
			// scales effects.
			m_Src[i].ignoreListenerVolume = true;
			m_Src[i].volume = volume;
			m_LoadInfo[i].loadID = -1;
			m_LoadInfo[i].isLoop = false;
			m_SoundID[i] = -1;
			m_PlayReq[i] = 0;
		}

		m_Initialize = true;
	}

	private void Update()
	{
		CommonLoad();

		int play_cnt = 0;
		// A slot moves through two frames: the frame in which its load is found finished attaches
		// the clip, and a later frame plays it. Several requests before one frame collapse into a
		// single Play, since the counter is reset to 0.
		for (int i = 0; i < SE_SOURCE_NUM; i++) {
			if (m_LoadInfo[i].loadID < 0) {
				continue;
			}
			if (m_Src[i].clip != null) {
				if (m_PlayReq[i] < 1) {
					continue; //skip
				}
				m_Src[i].Play();
				m_PlayReq[i] = 0;
				play_cnt++;
			} else {
				// While the load is pending the request count is kept, so a play asked for before
				// loading finishes still happens.
				if (!SoundLoadMgr.isLoaded(m_LoadInfo[i].loadID)) {
					continue;
				}
				m_Src[i].clip = SoundLoadMgr.GetAudioClip(m_LoadInfo[i].loadID);
				m_Src[i].loop = m_LoadInfo[i].isLoop ;
			}
		}
	}

	private void OnDestroy()
	{
		Unload(true);
		// A second SEManager that destroyed itself in Awake leaves the live one in place.
		if (instance == this) {
			instance = null;
		}
	}

	private void CommonLoad(){
		if (commonLoad) {
			return;
		}

		for(int i = 0; i < commonSE.Length; i++){
			SoundSEMasterInfo mast = SoundDataManager.Instance().GetSoundSEMasterInfo(commonSE[i]); 
			// Loads without a play request, so later plays of these keys find their slot already
			// loaded.
			LoadReq(mast, false, false);
		}

		commonLoad = true;
	}

	private void PlayReq(SoundSEMasterInfo mast, bool isLoop)
	{
		LoadReq(mast, isLoop, true);
	}

	private void LoadReq(SoundSEMasterInfo mast, bool isLoop, bool play=false)
	{
		if (!m_Initialize) {
			Debug.Log("SEMnager isnot Initialize");
			return;
		}

		//指定SEのロード状況確認
		for (int i = 0; i < SE_SOURCE_NUM; i++) {
			// Scans slots in order: a loaded slot with the same sound ID only gains a play
			// request, and the first free slot is claimed for a new load. Example: with slots 0
			// and 1 holding IDs 5 and 8, a request for 8 bumps slot 1's counter, while one for 9
			// claims slot 2.
			if (m_LoadInfo[i].loadID >= 0) {
				if (m_SoundID[i] != mast.soundID) {
					continue;
				}
				if (play) {
					m_PlayReq[i]++;
				}
				return;
			}
			m_SoundID[i] = mast.soundID;
			// The asset name is the master file name plus .asb; Update polls the returned handle.
			m_LoadInfo[i].loadID = SoundLoadMgr.LoadReq(mast.fileName + ".asb");
			m_LoadInfo[i].isLoop = isLoop;
			m_PlayReq[i] = play ? 1 : 0;
			break;
		}
	}

	private void _Stop()
	{
		if (!m_Initialize) {
			return;
		}

		// Clips are detached but loads stay held, so Update reattaches a finished load's clip and
		// plays it only when a request is pending.
		for (int i = 0; i < m_Src.Length; i++) {
			m_Src[i].Stop();
			m_Src[i].clip = null;
		}
	}

	private void _SetVolume(float volume)
	{
		if (!m_Initialize) {
			return;
		}

		for (int i = 0; i < m_Src.Length; i++) {
			m_Src[i].volume = volume;
		}
	}

	private void Unload(bool destroy)
	{
		if (m_Src == null) {
			return;
		}
		for (int i = 0; i < SE_SOURCE_NUM; i++) {
			// Every slot with a load is released, whether its clip is attached, still loading or
			// cleared by Stop.
			if (m_LoadInfo[i].loadID >= 0) {
				m_Src[i].clip = null;
				SoundLoadMgr.Unload(m_LoadInfo[i].loadID, true);
				m_LoadInfo[i].loadID = -1;
			}
			// On destroy the sources themselves are removed and m_Src is cleared, so a second
			// Unload returns at once.
			if (destroy) {
				Destroy(m_Src[i]);
			}
		}
		if (destroy) {
			m_Src = null;
		}
	}
}
