/// <summary>
/// Holds the start value, end value and flags for one tween. Start and end default to NaN, enabled
/// and smooth default to true, and the constructor leaves Duration at 0.
/// </summary>
public class TweenSettings
{
    public float StartValue;
    public float EndValue;
    public bool Enabled;
    public bool Repeat;
    public bool Smooth;
    public float Duration;

    public TweenSettings(float startValue = float.NaN, float endValue = float.NaN, bool enabled = true, bool smooth = true, bool repeat = false)
    {
        this.StartValue = startValue;
        this.EndValue = endValue;
        this.Enabled = enabled;
        this.Smooth = smooth;
        this.Repeat = repeat;
    }
}
