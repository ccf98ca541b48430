// Stand-in for the community scripts Mathfx (easing) and SavWav (AudioClip to WAV bytes),
// written from their callers with the standard formulas.
using System;
using System.IO;
using UnityEngine;

public static class Mathfx
{
    public static float Hermite(float start, float end, float value) => Mathf.Lerp(start, end, value * value * (3.0f - 2.0f * value));
    public static float Sinerp(float start, float end, float value) => Mathf.Lerp(start, end, Mathf.Sin(value * Mathf.PI * 0.5f));
    public static float Coserp(float start, float end, float value) => Mathf.Lerp(start, end, 1.0f - Mathf.Cos(value * Mathf.PI * 0.5f));
    /// <summary>Overshoots the end and settles back on it.</summary>
    public static float Berp(float start, float end, float value)
    {
        value = Mathf.Clamp01(value);
        value = (Mathf.Sin(value * Mathf.PI * (0.2f + 2.5f * value * value * value)) * Mathf.Pow(1f - value, 2.2f) + value) * (1f + 1.2f * (1f - value));
        return start + (end - start) * value;
    }
    /// <summary>Bounces with decreasing height, 0 at x = 1.</summary>
    public static float Bounce(float x) => Mathf.Abs(Mathf.Sin(6.28f * (x + 1f) * (x + 1f)) * (1f - x));
}

public static class SavWav
{
    /// <summary>The clip as a 16-bit PCM WAV file.</summary>
    public static MemoryStream Save(AudioClip clip)
    {
        var samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write("RIFF".ToCharArray()); w.Write(36 + samples.Length * 2); w.Write("WAVE".ToCharArray());
        w.Write("fmt ".ToCharArray()); w.Write(16); w.Write((short)1); w.Write((short)clip.channels);
        w.Write(clip.frequency); w.Write(clip.frequency * clip.channels * 2); w.Write((short)(clip.channels * 2)); w.Write((short)16);
        w.Write("data".ToCharArray()); w.Write(samples.Length * 2);
        foreach (var s in samples) w.Write((short)Math.Round(Mathf.Clamp(s, -1f, 1f) * 32767));
        w.Flush();
        ms.Position = 0;
        return ms;
    }
}
