using UnityEngine;

public class TransformAdapted2d : BaseScript
{
    // position : point in original resolution. not point in adapted resolution
    //            position.x, position.y are not -1 .. 1 value. not pixel value
    public Vector2 position;

    // if anchor = (0, 0) then 'position' = (0, 0) means bottom left point of adapted screen size
    // if anchor = (1, 1) then 'position' = (0, 0) means top right point of adapted screen size
    public Vector2 anchor = new Vector2(0.5f, 0.5f);

    void OnAppStart(System.Object p)
    {
        Position = position;
    }

    public Vector2 Position
    {
        get { return position; }
        set { SetPosition(value); }
    }

    /// <summary>
    /// With anchor (1, 1) and adapted size 1280x960, the offset is (640, 480) pixels, so position
    /// (0, 0) lands on the top-right corner.
    /// </summary>
    void SetPosition(Vector2 p)
    {
        position = p;
        Vector2 adap = Utility2d.AdaptedScreenSize;
        p.x = position.x + (anchor.x - 0.5f) * adap.x;
        p.y = position.y + (anchor.y - 0.5f) * adap.y;
        Utility2d.SetPosition(transform, p);
    }

    protected override void Init()
    {
        base.Init();
        // Placing is delayed until app_start so the anchor offset uses a computed adapted size
        // rather than zero.
        if (App.Started)
        {
            OnAppStart(null);
        }
        else
        {
            Common.OnEvent("app_start", OnAppStart);
        }
    }
}
