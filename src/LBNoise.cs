using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fractal noise made of several octaves of Mathf.PerlinNoise
/// </summary>
public static class LBNoise
{
    /// <summary>
    /// Fractal Perlin noise: octave o (from 0) has frequency 2^o and weight 0.5^(o+1), so the result lies about 0 to 1 - 0.5^octaves
    /// </summary>
    public static float PerlinFractalNoise(float x, float y, int octaves)
    {
        // A lacunarity of 2 and a gain of 0.5 give the doubling frequency and halving weight that
        // the summary states.
        return PerlinFractalNoise(x, y, octaves, 2f, 0.5f, false, null, (int)LBLayer.FakeErosionType.None, null);
    }

    /// <summary>
    /// Fractal Perlin noise where each octave's sample is passed through its curve of perOctaveCurves (when the list has one)
    /// </summary>
    public static float PerlinFractalNoise(float x, float y, int octaves, float lacunarity, float gain, List<AnimationCurve> perOctaveCurves)
    {
        return PerlinFractalNoise(x, y, octaves, lacunarity, gain, false, null, (int)LBLayer.FakeErosionType.None, perOctaveCurves);
    }

    /// <summary>
    /// Fractal Perlin noise, ridged (1 - |2n - 1| for each octave) when ridged is true
    /// </summary>
    public static float PerlinFractalNoise(float x, float y, int octaves, float lacunarity, float gain, bool ridged)
    {
        return PerlinFractalNoise(x, y, octaves, lacunarity, gain, ridged, null, (int)LBLayer.FakeErosionType.None, null);
    }

    /// <summary>
    /// Fractal Perlin noise with fake erosion: the erosion curve is applied to the octaves that fakeErosionType (LBLayer.FakeErosionType) names
    /// </summary>
    public static float PerlinFractalNoise(float x, float y, int octaves, float lacunarity, float gain, bool ridged, AnimationCurve erosionCurve, int fakeErosionType)
    {
        return PerlinFractalNoise(x, y, octaves, lacunarity, gain, ridged, erosionCurve, fakeErosionType, null);
    }

    /// <summary>
    /// All the public overloads come here. Null curves and FakeErosionType.None turn those steps
    /// off.
    /// </summary>
    private static float PerlinFractalNoise(float x, float y, int octaves, float lacunarity, float gain, bool ridged, AnimationCurve erosionCurve, int fakeErosionType, List<AnimationCurve> perOctaveCurves)
    {
        float noiseSum = 0f;
        float frequency = 1f;
        // Weights start at 0.5 and shrink by gain, so with gain 0.5 and 0-1 samples the sum stays
        // below 1. For example, 3 octaves give 0.5 + 0.25 + 0.125 = 0.875.
        float amplitude = 0.5f;
        // Zero or negative octaves return 0.
        for (int octave = 0; octave < octaves; octave++)
        {
            float sample = Mathf.PerlinNoise(x * frequency, y * frequency);
            // This folds the sample about 0.5: 0 and 1 become 0, and 0.5 becomes 1.
            if (ridged) { sample = 1f - Mathf.Abs(2f * sample - 1f); }
            // Per-octave curves run before the erosion curve. A missing or null entry leaves that
            // octave unchanged.
            if (perOctaveCurves != null && octave < perOctaveCurves.Count && perOctaveCurves[octave] != null) { sample = perOctaveCurves[octave].Evaluate(sample); }
            // FirstOctave erodes only octave 0. AllOctaves erodes every octave.
            if (erosionCurve != null && (fakeErosionType == (int)LBLayer.FakeErosionType.AllOctaves
                || (octave == 0 && fakeErosionType == (int)LBLayer.FakeErosionType.FirstOctave)))
            {
                sample = erosionCurve.Evaluate(sample);
            }
            noiseSum += sample * amplitude;
            frequency *= lacunarity;
            amplitude *= gain;
        }
        return noiseSum;
    }

    /// <summary>
    /// Raise a number to a whole power (0 or more)
    /// </summary>
    public static float IntPow(float number, int power)
    {
        float result = 1f;
        // The loop never runs for a power of 0 or less, so the result is 1.
        for (int i = 0; i < power; i++) { result *= number; }
        return result;
    }
}
