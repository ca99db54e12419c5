/*
 * Plays a Texture2D or Sprite frame array on one of four renderers at frameRate frames per second
 * of unscaled time, so it keeps animating while Time.timeScale is 0. SetRendererType, or Start
 * when applyTypeOnStart is set, caches the matching component. A positive rate plays forward, a
 * negative rate plays backward, and zero freezes the current frame.
 */
using UnityEngine;

namespace CVAC
{
public class SpriteAnimation : MonoBehaviour
{
	public CVAC_RendererType rendererType = CVAC_RendererType.SpriteRenderer;
	public bool applyTypeOnStart = false;

	public int frameRate = 24;
	public bool loop = false;
	public Texture2D[] framesTexture2D;
	public Sprite[] framesSprite;
	int currentFrame = 0;

	SpriteRenderer spriteRenderer;
	UITexture uiTexture;
	UISprite uiSprite;
	UI2DSprite ui2DSprite;

	public void SetRendererType(CVAC_RendererType newType)
	{
		rendererType = newType;
		Init();
	}

	void Init()
	{
		switch(rendererType)
		{
		case CVAC_RendererType.SpriteRenderer: 	{spriteRenderer = GetComponent<SpriteRenderer>(); } break;
		case CVAC_RendererType.NGUITexture: 	{uiTexture = GetComponent<UITexture>(); } break;
		case CVAC_RendererType.NGUIUISprite: 	{uiSprite = GetComponent<UISprite>(); } break;
		case CVAC_RendererType.NGUI2DSprite: 	{ui2DSprite = GetComponent<UI2DSprite>(); } break;
		}
	}

	void Start()
	{
		if(applyTypeOnStart)
		{
			Init();
		}
	}
	
	void Update()
	{
		UpdateAnimation();
	}

	/// <summary>
	/// Unscaled time after which the next frame is due; UpdateSprite sets it.
	/// </summary>
	private float mUpdate = 0f;

	void UpdateAnimation()
	{
		if(frameRate != 0)
		{
			float time = Time.unscaledTime;

			if (mUpdate < time)
			{
				mUpdate = time;
				int index = (frameRate > 0) ? (currentFrame	+ 1) : (currentFrame - 1);
				// SpriteRenderer and NGUI2DSprite draw from framesSprite, and the other two
				// renderer types draw from framesTexture2D.
				int length = (rendererType == CVAC_RendererType.SpriteRenderer || rendererType == CVAC_RendererType.NGUI2DSprite) ? framesSprite.Length : framesTexture2D.Length;

				// A non-looping animation stops at either end by disabling this component.
				if (!loop && (index < 0 || index >= length))
				{
					this.enabled = false;
					return;
				}
				// Wrapping uses the length of the frames array that the renderer type draws from.
				currentFrame = NGUIMath.RepeatIndex(index, length);
				UpdateSprite ();
			}
		}
	}

	void UpdateSprite()
	{
		float time = Time.unscaledTime;
		if(frameRate != 0)
			mUpdate = time + Mathf.Abs(1f / frameRate);

		switch(rendererType)
		{
		case CVAC_RendererType.SpriteRenderer: 	{spriteRenderer.sprite = framesSprite[currentFrame]; } break;
		case CVAC_RendererType.NGUITexture: 	{uiTexture.mainTexture = framesTexture2D[currentFrame]; } break;
		case CVAC_RendererType.NGUIUISprite: 	{uiSprite.mainTexture = framesTexture2D[currentFrame]; } break;
		case CVAC_RendererType.NGUI2DSprite: 	{ui2DSprite.sprite2D = framesSprite[currentFrame]; } break;
		}
	}
}
}
