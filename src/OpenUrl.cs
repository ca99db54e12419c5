using UnityEngine;

public class OpenUrl : MonoBehaviour {

	public string andoidURL;
	public string iosURL;
	public string wp8URL;
	public bool disableParent;

	void Start () {
#if UNITY_ANDROID
		if (!android)
#endif
		{
			if (disableParent) {
				transform.parent.gameObject.SetActive (false);
			} else
				gameObject.SetActive (false);
		}
	}
	
	public bool
		android = true,
		IOS = true,
		WP8 = true;
	
	#region OnClick
	void OnClick () {
#if UNITY_ANDROID
		#region  ANDROID
		Application.OpenURL (andoidURL);
		#endregion
#endif
	}
	#endregion

}
