using UnityEngine;

/// <summary>
/// Level list; totalLevel bounds the ids that "next" may start.
/// </summary>
public class UILevel : UIWindow
{
    public int totalLevel;
}
