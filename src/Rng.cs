using System.Collections.Generic;

/// <summary>
/// The game's one seeded random source; Init must run before any other call.
/// </summary>
public class Rng {

    static System.Random random;

    public static void Init (int seed) {
        random = new System.Random(seed);
    }

    // 0 .. n-1
    public static int GetInt (int n) {
        return random.Next(n);
    }

    // 1 .. n
    public static int GetInt1 (int n) {
        return random.Next(n) + 1;
    }

    public static float GetFloat (float max) {
        return (float)random.NextDouble() * max;
    }

    public static float GetFloat (float min, float max) {
        return min + (float)random.NextDouble() * (max - min);
    }

    public static T Pick<T> (List<T> list) {
        return list[random.Next(list.Count)];
    }

    public static T Pick<T> (T[] array) {
        return array[random.Next(array.Length)];
    }
}
