using UnityEngine;

/// <summary>
/// Attaching this script to a camera and specifying a top-left and bottom-right transform will result in the camera
/// adjusting its rect(), orthographic size and position such that world objects can be positioned relative to the
/// top-left and bottom-right space. If you use an orthographic camera and move and resize the game window in the Editor,
/// you'll see that using this script will result in UI that always appears attached to the top-left and bottom-right
/// positions of the screen -- something that is quite difficult to manage otherwise.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	/// <summary>
	/// Camera whose screen projection maps the two corner transforms; Start falls back to the main
	/// camera when unset.
	/// </summary>
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	/// <summary>
	/// Orthographic size used when the viewport spans the full screen height; scaled by the rect's
	/// height fraction.
	/// </summary>
	public float fullSize = 1f;

	Camera mCam;

	void Start ()
	{
		mCam = GetComponent<Camera>();
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			// Visibility follows only the top-left corner; an inactive corner turns the camera off
			// rather than leaving a stale rect.
			if (topLeft.gameObject.activeInHierarchy)
			{
				Vector3 topLeft3 = sourceCamera.WorldToScreenPoint(topLeft.position);
				Vector3 bottomRight3 = sourceCamera.WorldToScreenPoint(bottomRight.position);

				// This rect is in screen coordinates
				Rect rect = new Rect(
					topLeft3.x / Screen.width,
					bottomRight3.y / Screen.height,
					(bottomRight3.x - topLeft3.x) / Screen.width,
					(topLeft3.y - bottomRight3.y) / Screen.height);

				// Scaling by the rect's height keeps world units per pixel constant, e.g. fullSize
				// 1 and a half-height rect give size 0.5.
				float screenSize = this.fullSize * rect.height;

				// Update the rect and size, but only if it actually changed in order to avoid breaking other logic
				if (rect != mCam.rect) mCam.rect = rect;
				// Exact float comparison; any change, however small, is written through.
				if (mCam.orthographicSize != screenSize) mCam.orthographicSize = screenSize;

				// Make sure the camera is active
				mCam.enabled = true;
			}
			else
			{
				mCam.enabled = false;
			}
		}
	}
}
