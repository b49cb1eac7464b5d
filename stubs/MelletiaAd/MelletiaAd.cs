// Stand-in for the MelletiaAd (PROPE) banner library: the MelletiaAd component and MelletiaAdConf,
// with the members MelletiaBanner.cs calls. The network's server can't be reached, so its list of
// slots is the stand-in's own rotation (MelletiaAdConf): an AdMob slot, then the network's basic
// house banner, 30 s each. Nothing is drawn; Show/Hide keep a visible flag tests can read, CalcRect
// works out where the banner would sit on the screen, and BannerJump/IsBannerClick keep whether the
// user is away on a tapped banner.
using UnityEngine;

public class MelletiaAdConf
{
	public enum eAdType { iAd, Admob, Pprope, Gprope, Basic }

	public class AdType
	{
		public eAdType ad_type;
		public float time_sec;
		internal AdType(eAdType type, float seconds) { ad_type = type; time_sec = seconds; }
	}

	internal static readonly AdType[] Rotation =
	{
		new AdType(eAdType.Admob, 30f),
		new AdType(eAdType.Basic, 30f),
	};
}

public class MelletiaAd : MonoBehaviour
{
	const float BaseWidth = 320f, BaseHeight = 50f;

	static int s_Uid;

	string m_UnitId;
	int m_PosType;
	int m_HeightSize;
	bool m_ParentGate;
	bool m_Created;
	bool m_Visible;
	bool m_Jumped;
	Rect m_Rect;

	/// <summary>The application's id in the network (set before Create).</summary>
	public static void SetMelletiaUID(int uid) { s_Uid = uid; }

	/// <summary>Sets the banner up: position (0..5: top left, top centre, top right, bottom left,
	/// bottom centre, bottom right), height in pixels (0: the standard 320x50 scaled to the screen's
	/// width) and whether taps are blocked (parental gate).</summary>
	public void Create(string unitId, int posType, int heightSize, bool parentGate)
	{
		m_UnitId = unitId;
		m_PosType = posType;
		m_HeightSize = heightSize;
		m_ParentGate = parentGate;
		m_Created = true;
		CalcRect(heightSize);
	}

	/// <summary>Works out the banner's place on the screen; a negative height keeps the last one.</summary>
	public void CalcRect(int heightSize)
	{
		if (heightSize >= 0) m_HeightSize = heightSize;
		float w = Screen.width;
		float h = m_HeightSize > 0 ? m_HeightSize : Screen.width * BaseHeight / BaseWidth;
		float y = m_PosType >= 3 ? Screen.height - h : 0f;
		m_Rect = new Rect(0f, y, w, h);
	}

	public void Show() { if (m_Created) m_Visible = true; }
	public void Hide() { m_Visible = false; }

	/// <summary>Runs the current slot; false would end it early. The house banner has nothing to
	/// load here, so a slot always runs its time.</summary>
	public bool Exec() { return true; }

	/// <summary>Draws the banner: nothing is drawn in the stand-in.</summary>
	public void Draw() { }

	public MelletiaAdConf.AdType GetAdTypeFirst()
	{
		return MelletiaAdConf.Rotation.Length == 0 ? null : MelletiaAdConf.Rotation[0];
	}

	/// <summary>The slot after index (which moves on to it), round the rotation.</summary>
	public MelletiaAdConf.AdType GetAdTypeNext(ref int index)
	{
		if (MelletiaAdConf.Rotation.Length == 0) return null;
		index = (index + 1) % MelletiaAdConf.Rotation.Length;
		if (index < 0) index = 0;
		return MelletiaAdConf.Rotation[index];
	}

	/// <summary>Whether the user tapped the banner and is away on the ad.</summary>
	public bool IsBannerClick() { return m_Jumped; }
	public void BannerJump(bool jump) { m_Jumped = jump && !m_ParentGate; }

	/// <summary>For tests: whether the network's banner is shown now (nothing is drawn).</summary>
	public bool IsVisible { get { return m_Visible; } }
}
