/*
 * Two separate components. TimedObjectDestructor destroys its game object timeOut seconds after
 * Awake, and can first detach the children so they stay in the scene. AnimUV matches the
 * configured names to the renderer's materials once in Awake, then on each frame scrolls each
 * matched texture by an offset that grows with time.
 */
using UnityEngine;

[System.Serializable]
public class TimedObjectDestructor : MonoBehaviour {		
	public float timeOut = 1.0f;
	public bool detachChildren = false;
	
	public virtual void Awake(){
		// The delay is read once, here, so changing timeOut after Awake does not reschedule.
		Invoke("DestroyNow", timeOut);
	}
	
	public virtual void DestroyNow(){
		if (detachChildren) {
			// Unparenting the children keeps them from being destroyed along with this object.
			transform.DetachChildren();
		}		
		DestroyObject(gameObject);
	}
	
	public virtual void Main(){
	}
}

// Require a Renderer component
// Userful script for creating an animation of UV
// You can combine different materials in one shader
// Useful for creating a flame animation, for example
[System.Serializable]
public class AnimUV : MonoBehaviour {	
	public float[] scrollSpeedX;
	public float[] scrollSpeedY;
	public string[] materialName;
	public string[] propertyName;
	int[] materialID;
	bool initialized = false;
	
	public virtual void Awake(){
		if (materialName.Length <= 0) {
			initialized = false;
			return;
		}
		
		// Initialize materialID array
		materialID = new int[materialName.Length];
		
		for (var i = 0; i < materialName.Length; ++i) {
			materialID[i] = -1;
		}
		for (var i = 0; i < materialName.Length; ++i) {
			for (var j = 0; j < GetComponent<Renderer>().materials.Length; ++j) {
				// Only the first word separated by whitespace is compared, so a material named
				// "Flame X" matches "Flame".
				var str = GetComponent<Renderer>().materials[j].name.Split();
				if (str[0] == materialName[i]) {
					// The first matching material wins, and names with no match stay at -1, which
					// Update skips.
					materialID[i] = j;
					break;
				}
			}
		}
		
		initialized = true;
	}	
	
	public virtual void Update(){
		if (!initialized) {
			return;
		}
		
		for (var i = 0; i < materialID.Length; ++i) {
			if (materialID[i] >= 0) {
				// The offset is not wrapped, so it keeps growing: at 2 seconds with a speed of
				// 0.5, it is 1.0.
				var offsetX = Time.time * scrollSpeedX[i];
				var offsetY = Time.time * scrollSpeedY[i];
				GetComponent<Renderer>().materials[materialID[i]].SetTextureOffset(propertyName[i], new Vector2(offsetX, offsetY));
			}
		}
	}
	
	public virtual void Main(){
	}
}
