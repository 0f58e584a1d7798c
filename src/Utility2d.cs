/*
 * Converts between a pixel-based design space and Unity world units, and derives the camera size
 * from the design size in App.Instance and the current screen. CalcCameraOrthoSize returns the
 * orthographic half-height for a policy. As a side effect it stores the visible area in design
 * pixels in adaptedScreenSize, which the AdaptedScreen and ScreenScale properties read, so those
 * are zero until it has run. The position helpers divide or multiply by PixelsPerUnit. The
 * Direction4 tables map a direction to a vector, a rotation and a name by index.
 */
using UnityEngine;

public static class Utility2d
{
    /// <summary>
    /// 100 design pixels equal one world unit; every pixel/unit conversion and orthographic size
    /// here uses this value.
    /// </summary>
    public static float PixelsPerUnit = 100;
    private static Vector2 adaptedScreenSize = Vector2.zero;

    /// <summary>
    /// Called only to fill adaptedScreenSize, so the returned size is discarded. App.Instance must
    /// exist because it is read directly.
    /// </summary>
    public static void Init()
    {
        CalcCameraOrthoSize(App.Instance.resolutionPolicy);
    }

    /// <summary>
    /// The design half-sizes read App.Instance without checking it, unlike the two policy methods
    /// below.
    /// </summary>
    public static float DesignScreenHalfWidth
    {
        get { return App.Instance.designSize.x / 2; }
    }
    
    public static float DesignScreenHalfHeight
    {
        get { return App.Instance.designSize.y / 2; }
    }

    public static Vector2 AdaptedScreenSize
    {
        get { return adaptedScreenSize; }
    }

    public static float AdaptedScreenHalfWidth
    {
        get { return adaptedScreenSize.x / 2; }
    }

    public static float AdaptedScreenHalfHeight
    {
        get { return adaptedScreenSize.y / 2; }
    }

    public static float AspectRatio
    {
        get { return (float)Screen.width / Screen.height; }
    }

    /// <summary>
    /// Gives design pixels per screen pixel; for example, an adapted width of 1280 on a
    /// 640-pixel-wide screen gives 2.
    /// </summary>
    public static float ScreenScaleX
    {
        get { return adaptedScreenSize.x / Screen.width; }
    }

    public static float ScreenScaleY
    {
        get { return adaptedScreenSize.y / Screen.height; }
    }

    /// <summary>
    /// Returns true when the fixed dimension leaves part of the design area hidden: FixedWidth on a
    /// screen whose aspect is wider than the design's, or FixedHeight on a narrower one. For
    /// example, a 1280x720 design (1.78) on a 4:3 screen (1.33) counts as smaller under
    /// FixedHeight. ShowAll, NoBorder, Default, or no App instance give false.
    /// </summary>
    public static bool IsScreenSmallerThanDesign(ResolutionPolicy p)
    {
        bool ret = false;
        if(App.Instance)
        {
            Vector2 ds = App.Instance.designSize;
            switch(p)
            {
                case ResolutionPolicy.ShowAll :
                    {
                    }
                    break;

                case ResolutionPolicy.NoBorder :
                    {
                    }
                    break;

                case ResolutionPolicy.FixedWidth :
                    {
                        ret = ds.x / ds.y < AspectRatio;
                    }
                    break;

                case ResolutionPolicy.FixedHeight :
                    {
                        ret = ds.x / ds.y > AspectRatio;
                    }
                    break;
            }
        }
        return ret;
    }

    public static float CalcCameraOrthoSize(ResolutionPolicy p)
    {
        // Default has no case in the switch, so it returns 1 and leaves adaptedScreenSize
        // unchanged.
        float ret = 1f;
        if(!App.Instance)
        {
            return 0;
        }
        Vector2 ds = App.Instance.designSize;
        switch (p)
        {
            // ShowAll fits the axis with the smaller scale factor. For a 1280x720 design on a
            // 1024x768 screen, scaleX is 0.8 and scaleY is 1.07, so the height is 1280/1.333 =
            // 960, the size is 4.8 and the adapted area is 1280x960, with extra space above and
            // below the design.
            case ResolutionPolicy.ShowAll:
                {
                    float newScaleX = (float)Screen.width / ds.x;
                    float newScaleY = (float)Screen.height / ds.y;
                    float world_screen_height = 0;
                    if (newScaleY <= newScaleX)
                    {
                        world_screen_height = ds.y;
                    }
                    else
                    {
                        world_screen_height = ds.x / AspectRatio;
                    }
                    // The orthographic size is half the visible height in world units, hence the
                    // division by PixelsPerUnit and by 2.
                    ret = world_screen_height / PixelsPerUnit / 2f;
                    adaptedScreenSize.Set(world_screen_height * AspectRatio, world_screen_height);
                }
                break;

            case ResolutionPolicy.NoBorder: // screen 전체에 맞춰서 화면 가득 redraw
                {
                    float newScaleX = (float)Screen.width / ds.x;
                    float newScaleY = (float)Screen.height / ds.y;
                    float world_screen_height = 0;
                    // The reversed comparison fits the axis with the larger scale, so the other
                    // axis is cropped. On the same 1024x768 screen the height is 720, the size is
                    // 3.6 and the adapted area is 960x720.
                    if (newScaleY >= newScaleX)
                    {
                        world_screen_height = ds.y;
                    }
                    else
                    {
                        world_screen_height = ds.x / AspectRatio;
                    }
                    ret = world_screen_height / PixelsPerUnit / 2f;
                    adaptedScreenSize.Set(world_screen_height * AspectRatio, world_screen_height);
                }
                break;

            case ResolutionPolicy.FixedWidth:
                {
                    // The visible width always equals the design width, and the height follows the
                    // screen aspect.
                    float world_screen_height = ds.x / AspectRatio;
                    ret = world_screen_height / PixelsPerUnit / 2f;
                    adaptedScreenSize.Set(ds.x, ds.x / AspectRatio);
                }
                break;

            case ResolutionPolicy.FixedHeight:
                {
                    // The visible height always equals the design height, and the width follows
                    // the screen aspect.
                    ret = ds.y / PixelsPerUnit / 2f;
                    adaptedScreenSize.Set(ds.y * AspectRatio, ds.y);
                }
                break;
        }
        return ret;
    }

    public static float P2U(float pixel) { return pixel / PixelsPerUnit; }
    public static float U2P(float unit) { return unit * PixelsPerUnit; }
    /// <summary>
    /// Both vector conversions leave z unscaled. P2UVec3 can also be called as an extension method
    /// on Vector3.
    /// </summary>
    public static Vector3 P2UVec3(this Vector3 v) { return new Vector3(v.x / PixelsPerUnit, v.y / PixelsPerUnit, v.z); }
    public static Vector3 U2PVec3(Vector3 v) { return new Vector3(v.x * PixelsPerUnit, v.y * PixelsPerUnit, v.z); }

    /// <summary>
    /// The table order must match the Direction4 values Down, Right, Up, Left. Up maps to the
    /// identity rotation and Down to 180 degrees about z.
    /// </summary>
    public static Vector2[] Direction4Vecs = new Vector2[] { Vector2.down, Vector2.right, Vector2.up, Vector2.left, };
    public static Quaternion[] Direction4Rots = new Quaternion[] {   Quaternion.Euler(0f, 0f, 180f),
                                                                    Quaternion.Euler(0f, 0f, -90f),
                                                                    Quaternion.identity,
                                                                    Quaternion.Euler(0f, 0f, 90f) };
    public static string[] Direction4Strings = new string[] { "down", "right", "up", "left" };
    /// <summary>
    /// Passing None to Dir2Vec, Dir2Rot or Dir2Str indexes -1, which throws
    /// IndexOutOfRangeException.
    /// </summary>
    public enum Direction4 { None = -1, Down = 0, Right, Up, Left, };

    /// <summary>
    /// Reads world positions back in pixels by scaling x and y by PixelsPerUnit.
    /// </summary>
    public static Vector3 GetPosition(this Transform t) { return U2PVec3(t.position); }
    public static Vector3 GetLocalPosition(this Transform t) { return U2PVec3(t.localPosition); }

    public static void SetPosition(this Transform t, Vector3 posInPixel) { t.position = P2UVec3(posInPixel); }
    /// <summary>
    /// The Vector2 and float overloads set z to 0, while the Vector3 overload keeps the z it is
    /// given.
    /// </summary>
    public static void SetPosition(this Transform t, Vector2 posInPixel) { t.position = new Vector3(P2U(posInPixel.x), P2U(posInPixel.y), 0); }
    public static void SetPosition(this Transform t, float x, float y) { t.position = new Vector3(P2U(x), P2U(y)); }

    public static void SetLocalPosition(this Transform t, Vector3 posInPixel) { t.localPosition = P2UVec3(posInPixel); }
    public static void SetLocalPosition(this Transform t, Vector2 posInPixel) { t.localPosition = new Vector3(P2U(posInPixel.x), P2U(posInPixel.y), 0); }
    public static void SetLocalPosition(this Transform t, float x, float y) { t.localPosition = new Vector3(P2U(x), P2U(y)); }

    public static Vector2 Dir2Vec(Direction4 d) { return Direction4Vecs[(int)d]; }
    public static Quaternion Dir2Rot(Direction4 d) { return Direction4Rots[(int)d]; }
    public static string Dir2Str(Direction4 d) { return Direction4Strings[(int)d]; }
}
