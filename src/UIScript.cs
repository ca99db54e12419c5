/*
 * Takes a full-screen capture with chosen UI elements hidden, through a coroutine that
 * SaveNewPhotoByIndex starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIScript : MonoBehaviour {
	public static UIScript Instance;

	public GameObject captureButton;
	public GameObject[] swichableUIElements;
	public int currentPhotoIndex;

	void Awake () {
		Instance = this;
	}

	// Use this for initialization
	void Start () {
	
	}

	//用于关闭拍照时候用到的地方
	void SwitchOffObjects (bool active) {
		foreach(GameObject tempObject in swichableUIElements)
			tempObject.SetActive(active);
	}

	public void BasePhotoTexture(Texture _texture)
	{
	}

	//保存图片的方式
	public void SaveNewPhotoByIndex () {
		StartCoroutine(TakeScreen());
	}

	//最重要的保存用户纹理
	public IEnumerator TakeScreen () {
		//隐藏界面，产生新图时候先隐藏界面
		SwitchOffObjects (false);
		// Waits until the frame is fully rendered without the hidden UI, so ReadPixels copies the
		// finished screen.
		yield return new WaitForEndOfFrame ();


		Texture2D tempTexture = new Texture2D(Screen.width,Screen.height, TextureFormat.RGB24, true);
		tempTexture.ReadPixels (new Rect (0, 0, Screen.width, Screen.height), 0, 0);
		tempTexture.Apply ();
		Destroy (tempTexture);
		// The UI is shown again only after the pixels are read.
		SwitchOffObjects (true);

		print ("save the texture " + currentPhotoIndex);
	}
}
