/*
 * Holds one saved slime's display and settings in a list. SetSlime fills the sprites, and
 * SetSlimeSettings stores the indices that LoadSlime later passes on for the current make mode.
 * Selling disables the component so its buttons stop acting.
 */
using System;
using UnityEngine;

public class UserSlime : MonoBehaviour
{
	public UI2DSprite spriteUI;
	public UI2DSprite gradientSpriteUI;
	public UI2DSprite[] itemsUI;

	[Header("Settings")]
	public int currentTexture;
	public int currentColor;
	public int currentItems;
	public int currentSettingNum;
	public int currentIndexPP;

	[Header("Sell")]
	public TweenAlpha tweenSell;

	public void SetSlimeSettings(int _texture, int _color, int _items, int _currentSettingNum, int _indexPP)
	{
		currentTexture = _texture;
		currentColor = _color;
		currentItems = _items;
		currentSettingNum = _currentSettingNum;
		currentIndexPP = _indexPP;
	}

	public void SetSlime(Sprite _spriteTex, Color _color, Sprite _spriteItem, bool isNeedChangeColor)
	{
		spriteUI.sprite2D = _spriteTex;
		spriteUI.color = _color;

		foreach(UI2DSprite tempSprite in itemsUI)
		{
			tempSprite.sprite2D = _spriteItem;
			if (isNeedChangeColor)
				tempSprite.color = SwimmingObjectsController.Instance.randomColors[UnityEngine.Random.Range(0,SwimmingObjectsController.Instance.randomColors.Length)];
		}
	}

	public void LoadSlime() 
	{
		// SlimeWasSell clears enabled once the slime is sold, which turns this method and BtnSell
		// into no-ops.
		if (enabled) {
			switch (SlimeMaker.Instance.currentMakeMode) {
			case MakeMode.M0_JustSlime:
				BroSelect.Instance.LoadGame_Mode4 (currentTexture, currentColor, currentItems, currentSettingNum);
				break;
			
			case MakeMode.M1_HelixBall:
				HelixGame.Instance.BtnPlayInMaker(currentTexture,currentColor,currentItems);
				break;
			}
		}
	}

	public void SetGradient(Sprite _gradientSprite)
	{
		if (_gradientSprite != null) {
			gradientSpriteUI.gameObject.SetActive(true);
			gradientSpriteUI.sprite2D = _gradientSprite;
		}
		else {
			gradientSpriteUI.gameObject.SetActive(false);
		}
	}

	public void BtnSell()
	{
		if (enabled) {
			SlimeMaker.Instance.OpenWindowSelling (this);
		}
	}
	public void SlimeWasSell()
	{
		// Rewinds the tween first so it replays from the start on each sale.
		tweenSell.ResetToBeginning ();
		tweenSell.PlayForward ();

		enabled = false;
	}
}
