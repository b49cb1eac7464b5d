/*
 * Attaches pre-built eye meshes to a character's eye anchors and keeps their colour in sync. Start
 * records the colour and hides the eye renderers under this object. Create then looks for nodes
 * whose names start with AT_eye_L and AT_eye_R anywhere under the parent, and AttachEye moves the
 * matching eye child onto each anchor. Update pushes EyeColor to both attached eyes whenever it
 * differs from the value seen on the previous frame.
 */
using UnityEngine;

public class DeformEye : MonoBehaviour
{
	public enum EyeType
	{
		EyeType0,
		EyeType1,
		EyeType2
	}
	
	enum EyeLR
	{
		L,
		R
	}
	
	public EyeType Type;
	
	public Color EyeColor;
	
	private Transform m_EyeNull_L;
	private Transform m_EyeNull_R;

	private Transform m_EyeObjL;
	private Transform m_EyeObjR;
	
	private Color m_OldColor = Color.black;

	public void Create()
	{
		base.gameObject.SetActive(true);
		
		m_EyeNull_L = this.FindNodeByName(base.transform.parent, "AT_eye_L");
		
		if (m_EyeNull_L)
			m_EyeObjL = AttachEye(m_EyeNull_L, Type, EyeLR.L);

		m_EyeNull_R = this.FindNodeByName(base.transform.parent, "AT_eye_R");
		
		if (m_EyeNull_R)
			m_EyeObjR = AttachEye(m_EyeNull_R, Type, EyeLR.R);

	}
	
	public void HideEye()
	{
		foreach(Transform t in transform)
		{
			if(null != t.GetComponent<Renderer>())
			    t.GetComponent<Renderer>().enabled = false;
		}
	}

	void Start ()
	{
		m_OldColor = EyeColor;
		HideEye();
	}
	
	Transform AttachEye(Transform node, EyeType type, EyeLR lr)
	{
		// Builds names like eye_L01 for EyeType1 on the left side; FindNodeByName matches by
		// prefix, so any child whose name starts with that text qualifies.
		string objName = "eye_" + ((lr == EyeLR.L)?"L0":"R0") + ((int)type).ToString();
		
		Transform eyeObj = FindNodeByName(transform, objName);
		if(null == eyeObj)
			return null;
		
		UpdateEyeTrans(eyeObj, node);
		
		// After reparenting, the eye is no longer a direct child of this object, so a later
		// HideEye does not reach it.
		eyeObj.transform.parent = node;
		UpdateEyeColor(eyeObj, EyeColor);
		
		eyeObj.gameObject.SetActive(true);
		eyeObj.GetComponent<Renderer>().enabled = true;
		
		return eyeObj;
	}
	
	void Update ()
	{
		if(EyeColor != m_OldColor)
		{
			UpdateEyeColor(m_EyeObjL, EyeColor);
			UpdateEyeColor(m_EyeObjR, EyeColor);
		}
		m_OldColor = EyeColor;
	}

	void UpdateEyeColor(Transform obj, Color color)
	{
		if(null == obj)
			return;
		obj.GetComponent<Renderer>().material.SetColor("_color", color);
	}

	Transform FindNodeByName(Transform trs, string name)
	{
		if (trs.name.StartsWith(name))
		{
			return trs;
		}
		
		foreach (Transform c in trs.transform)
		{
			Transform t = FindNodeByName(c, name);
			if (t)
				return t;
		}
		
		return null;
	}

	GameObject CreateEyeObj(Transform node, GameObject prefab)
	{
		if (null == node)
			return null;
		
		GameObject eye = Instantiate(prefab, node.position, node.rotation);
		
		if(null == eye)
			return null;
		
		eye.transform.localScale = Vector3.one;
		eye.transform.parent = node;
		
		return eye;
	}
	

	public void LateUpdate ()
	{
	}
	
	public void UpdateEyeTrans(Transform eyeObj, Transform eyeNull)
	{
		if(null != eyeNull && null != eyeObj)
		{
			eyeObj.position = eyeNull.position;
			eyeObj.rotation = eyeNull.rotation;
			eyeObj.localScale = eyeNull.localScale;
		}
	}

}
