/*
 * Shows a countdown icon for one timed effect. Init builds the view from the prefab. Each frame
 * Update counts down real frame time, refreshes the mm:ss text and the fill gauge, and destroys
 * the view when time runs out.
 */
using UnityEngine;

public class EffecacyMedalController : MonoBehaviour {

	public GameObject prefEffecacyMedal;

	private EffecacyMedalView m_View;
	private float m_Sec;
	private float m_GaugeMaxTime;

	public void Init(int icon_num, float time) {
		m_View = Util.InstantiateChild(transform, prefEffecacyMedal).GetComponent<EffecacyMedalView>();
		m_View.iconImg.sprite = UIFactory.Instance().GetEffecacyIcon(icon_num);
		m_GaugeMaxTime = time;
		m_Sec = time;
		// For example, 125 seconds shows as 02:05.
		m_View.timeText.text = string.Format("{0:00}:{1:00}",(int)(m_Sec / 60), (int)m_Sec % 60);
	} 		

	void Update () {
		m_Sec -= Time.deltaTime;

		if( m_Sec <= 0 ) {
			m_Sec =  0;
			if( m_View != null) {
				Destroy( m_View.gameObject );
			}
		}

        if( m_View != null ) {
            m_View.timeText.text = string.Format("{0:00}:{1:00}",(int)(m_Sec / 60), (int)m_Sec % 60);
            // The gauge fills from 0 at the start to 1 at expiry. With 30 of 120 seconds left it
            // shows 0.75.
            m_View.gaugeImg.fillAmount = 1 - (m_Sec / m_GaugeMaxTime);
        }
	}

	public void set(float time) {
		m_GaugeMaxTime = time;
		m_Sec = time;
	}
}
