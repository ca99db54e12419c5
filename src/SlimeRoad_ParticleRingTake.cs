/*
 * Sets the start colour of the listed particle systems, either one colour per system by index or
 * one colour for all of them.
 */
using UnityEngine;

public class SlimeRoad_ParticleRingTake : MonoBehaviour
{
    public ParticleSystem[] particleSystems;

    public void SetColor(Color[] _colors)
    {
        // Pairs colours with systems by index and stops at the shorter array; any extra systems
        // keep their colour.
        for (int i = 0; i < Mathf.Min(particleSystems.Length, _colors.Length); i++)
        {
            var mainTemp = particleSystems[i].main;
            mainTemp.startColor = new ParticleSystem.MinMaxGradient(_colors[i]);
        }
    }

    public void SetColor(Color _color)
    {
        for (int i = 0; i < particleSystems.Length; i++)
        {
            var mainTemp = particleSystems[i].main;
            mainTemp.startColor = new ParticleSystem.MinMaxGradient(_color);
        }
    }
}
