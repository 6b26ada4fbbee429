using System;
using UnityEngine;

namespace Dalvizo
{
    /// <summary>
    /// A sine curve running along x: Evaluate(x) is (amplitude.x * x, amplitude.y * sin(frequency * x)).
    /// amplitude.x stretches the curve sideways, amplitude.y sets how far it swings up and down.
    /// </summary>
    [Serializable]
    public class SineWave
    {
        [SerializeField]
        Vector2 amplitude;
        [SerializeField]
        float frequency;

        public SineWave(Vector2 amplitude, float frequency)
        {
            this.amplitude = amplitude;
            this.frequency = frequency;
        }

        public Vector2 GetAmplitude()
        {
            return amplitude;
        }

        public void SetAmplitude(Vector2 amplitude)
        {
            this.amplitude = amplitude;
        }

        public Vector2 Evaluate(float x)
        {
            return new Vector2(amplitude.x * x, amplitude.y * Mathf.Sin(frequency * x));
        }
    }
}
