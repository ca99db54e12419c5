/*
 * Shows a device camera feed on the attached UITexture. Start asks for camera permission, then
 * creates one WebCamTexture and plays it unless disableOnStart is set. StartWebCam and StopWebCam
 * do nothing until that texture exists, and OnEnable and OnDisable call them when disableOnStart
 * is off.
 */
using UnityEngine;
using System.Collections;

public class WebCamHandler : MonoBehaviour
{
	public static WebCamHandler Instance;

	//使用设备的相机，将图像绘制在一定的纹理上，纹理挂载在对应的webcam节点上，使用相应的图像
	//自行开启该组件，那么覆盖后的图像也会同步进行，直到该组件关闭
	public bool disableOnStart;
	public bool iosFix;
	public bool disableInIOS = true;

	private WebCamTexture webcam;
	private UITexture texture;
	public int requestWidth = 320;
	public int requestHeight = 240;
	public GameObject[] disableObjects;

	private WebCamDevice[] devices;
	private string deviceName;
	private WebCamTexture wct;
	private string resultString;
	private bool update;
	private Color32[] data;
	private bool frontCamera;
	
	
	
	void OnEnable()
	{
		if (!disableOnStart) {
			// On the first enable wct is still null, so nothing starts here; Start plays the
			// camera instead.
			StartWebCam ();
		}
	}
	
	void OnDisable()
	{
		if (!disableOnStart) {
			StopWebCam ();
		}
	}
	
	void Awake()
	{
		Instance = this;

		texture = GetComponent<UITexture> ();
		IOSFix ();
		SwitchOffIfWP8 ();
	}
	
	IEnumerator Start() 
	{
		transform.parent.Find ("Bro_LoadImageFromGallery").gameObject.SetActive (false);

		// Waits for the user's answer, which on a first launch comes after this frame.
		yield return Application.RequestUserAuthorization (UserAuthorization.WebCam);

		if (Application.HasUserAuthorization(UserAuthorization.WebCam)) //如果设备允许摄像头
		{
			// With disableOnStart the camera is made but waits for StartWebCam.
			{
				
				devices = WebCamTexture.devices; //获取可用相机
				
				wct = new WebCamTexture (deviceName, requestWidth, requestHeight, 24); //获取相机材质
				
				texture.mainTexture = wct;

				texture.material.mainTexture = wct;

				if(!disableOnStart) wct.Play ();
				
				resultString = "no problems";
			}
		}
		else
		{
			resultString = "no permission!";
		}
		
	}

	public void SwitchModeCamera()
	{
		Debug.Log ("SwitchModeCamera");
		//只有在devices 数量 > 1，才会交换

		if (devices != null && devices.Length > 1)
		{
			// The texture is stopped before its device name changes and played again after.
			wct.Stop();
			// frontCamera starts false, so the first switch moves to devices[1] and mirrors the
			// image; the next switch goes back to devices[0] unmirrored.
			if(frontCamera)
			{
				wct.deviceName = devices[0].name;
				frontCamera = false;
				texture.flip = UIBasicSprite.Flip.Nothing;

			}
			else
			{
				wct.deviceName = devices[1].name;
				frontCamera = true;
				texture.flip = UIBasicSprite.Flip.Horizontally;
			}
			wct.Play();
		}

		IOSFix ();
	}

	public void StartWebCam()
	{
		if (wct != null)
		{
			if (!wct.isPlaying)
			{
				wct.Play ();
			}
		}
	}
	
	public void StopWebCam()
	{
		if (wct != null) 
		{
			if (wct.isPlaying)
			{
				wct.Stop ();
			}
		}
	}

	private void IOSFix ()
	{
	}

	private void SwitchOffIfWP8 ()
	{
		
	}

	private void DisableObjects ()
	{
		// Hides every object in disableObjects; an empty array skips the loop.
		if (disableObjects.Length != 0) {
			foreach (GameObject tempObject in disableObjects)
				tempObject.SetActive (false);
		}
	}


}
