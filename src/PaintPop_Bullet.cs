/*
 * A pooled bullet that replays its position tween on Shoot and hands itself back to
 * PaintPop_BulletsController when the tween ends.
 */
using UnityEngine;

public class PaintPop_Bullet : MonoBehaviour {

	[Header("Type Mode")]
	public PaintPop_Controller_Mode type;

	[Header("Tween")]
	public TweenPosition tweenPos;
	[Header("MeshRenderer")]
	public MeshRenderer mr;

	public void Shoot()
	{
		tweenPos.ResetToBeginning ();
		tweenPos.PlayForward();
	}

	public void EndTween()
	{
		DisableBullet ();
	}

	public void DisableBullet()
	{
		PaintPop_BulletsController.Instance.DisableBullet (this);
	}
}
