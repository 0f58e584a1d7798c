using UnityEngine;

/// <summary>
/// Guide window; Param is the guide's number, recorded as "guide" when the window hides.
/// </summary>
public class UIGuide : UIWindow
{
    public static bool Guiding;

    public override void OnShow()
    {
        Guiding = true;
    }

    public override void OnHide()
    {
        Guiding = false;
        Record.Set("guide", int.Parse(Param));
    }
}
