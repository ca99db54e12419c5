/*
 * A tap-forward restarts the position tween from its start and rewinds the scale tween, and a
 * tap-reverse plays only the scale tween backward.
 */
using UnityEngine;

public class TweenAnimation : MonoBehaviour {

	public TweenPosition tPosition;
	public TweenScale tScale;


	public void PlayTapForward()
	{
		tPosition.ResetToBeginning();
		tPosition.PlayForward();
		tScale.ResetToBeginning();
	}

	public void PlayTapReverse()
	{
		tScale.PlayReverse();
	}
}
