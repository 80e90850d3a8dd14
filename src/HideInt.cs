/// <summary>
/// Holds an int behind n; a plain holder shared by reference between panels.
/// </summary>
public class HideInt {

    public int n;

    public HideInt (int n) {
        this.n = n;
    }
}
