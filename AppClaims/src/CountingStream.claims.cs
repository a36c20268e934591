namespace App.Claims;

public partial class CountingStream
{
    // The menu listener's entry state (38) opens its first case and the matched second item (40)
    // its command case.
    public static int GetStateValue(int state) => state switch
    {
        38 => 0,
        40 => 1,
        _ => 3,
    };
}
