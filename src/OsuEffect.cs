/*
 * Tints a particle effect and tweens it from its current local position to a world-space target,
 * converted into its parent's space.
 */
using UnityEngine;

public class OsuEffect : MonoBehaviour 
{
    public ParticleSystem ps;

    public TweenPosition tweenPos;

    public void ChangeColor(Color _color)
    {
        ParticleSystem.MainModule main = ps.main;
        main.startColor = (_color);
    }

    public void SetTweenPosition(Vector3 vecTo)
    {
        tweenPos.from = transform.localPosition;
        tweenPos.to = transform.parent.InverseTransformPoint(vecTo);
        tweenPos.ResetToBeginning();
        tweenPos.PlayForward();
    }
}
