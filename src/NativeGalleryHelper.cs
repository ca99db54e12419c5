using UnityEngine;

public class NativeGalleryHelper : MonoBehaviour {

	public void BtnLoadImageFromGalery()
	{
		NativeGallery.GetImageFromGallery (CallBack, "", "image/*", -1);
	}

	public void CallBack(string _path)
	{
		// A null or empty path loads nothing.
		if (_path == null || _path == "")
		{
			return;
		}

		_path = "file:///" + _path;

		// Starts as a 1x1 texture and LoadImageIntoTexture resizes it to the image.
		Texture2D importTexuter = new Texture2D (1, 1);

		WWW www = new WWW (_path);
		// The file loads asynchronously; the texture is filled only once it has arrived.
		while (!www.isDone) { }

		www.LoadImageIntoTexture (importTexuter);
		www.Dispose ();

		BroSelect.Instance.LoadGame_Mode5(importTexuter, true);
	}
}
