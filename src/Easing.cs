using System;

/// <summary>
/// Easing curves of EaseGfx.Ease's form: time, start value, change and duration.
/// </summary>
public class Easing {

    public static double Linear (double t, double b, double c, double d) {
        return c * t / d + b;
    }

    public static double QuadEaseOut (double t, double b, double c, double d) {
        t /= d;
        return -c * t * (t - 2) + b;
    }

    /// <summary>
    /// Goes out and comes back: b at t = 0 and t = d, b + c halfway.
    /// </summary>
    public static double Nope (double t, double b, double c, double d) {
        return b + c * (1 - Math.Abs(2 * t / d - 1));
    }
}
