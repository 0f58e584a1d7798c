/*
 * Picks a resolution policy for one camera and sets the camera's orthographic size from it when
 * the component wakes. A component policy of Default defers to the policy held by App.Instance.
 * The static CurrentResolutionPolicy works out the same choice for the most recently awakened
 * instance, and uses ShowAll when neither source gives a concrete policy. The size comes from
 * Utility2d.CalcCameraOrthoSize, which also stores the adapted screen size as a side effect.
 */
using UnityEngine;

public class CameraResolutionPolicy : MonoBehaviour
{
    /// <summary>
    /// Awake sets this, so when several instances exist the last one to wake is the one the static
    /// property reads.
    /// </summary>
    public static CameraResolutionPolicy active;
    public Camera theCamera;
    public ResolutionPolicy resolutionPolicy = ResolutionPolicy.Default;
    public bool adaptSmallerScreen = false;

    public static ResolutionPolicy CurrentResolutionPolicy
    {
        get
        {
            ResolutionPolicy ret = ResolutionPolicy.ShowAll;
            if (active)
            {
                ret = active.resolutionPolicy;
            }
            // Default becomes App's policy when an App instance exists and ShowAll otherwise; with
            // no active instance, ret is already ShowAll at this point.
            if (ret == ResolutionPolicy.Default && App.Instance)
            {
                ret = App.Instance.resolutionPolicy;
            }
            else if (ret == ResolutionPolicy.Default)
            {
                ret = ResolutionPolicy.ShowAll;
            }
            return ret;
        }
    }

    private void UpdateCamera()
    {
        if (theCamera)
        {
            ResolutionPolicy targetResolutionPolicy = ResolutionPolicy.ShowAll;
            if (resolutionPolicy == ResolutionPolicy.Default)
            {
                if (App.Instance)
                {
                    targetResolutionPolicy = App.Instance.resolutionPolicy;
                }
            }
            else
            {
                targetResolutionPolicy = resolutionPolicy;
            }

            // With adaptSmallerScreen set, a FixedWidth or FixedHeight policy that would cut off
            // part of the design area on this screen is replaced by ShowAll; for the other
            // policies IsScreenSmallerThanDesign returns false.
            if(adaptSmallerScreen && Utility2d.IsScreenSmallerThanDesign(targetResolutionPolicy))
            {
                targetResolutionPolicy = ResolutionPolicy.ShowAll;
            }

            float size = Utility2d.CalcCameraOrthoSize(targetResolutionPolicy);
            // CalcCameraOrthoSize returns 0 when there is no App instance, and in that case the
            // camera keeps its current size.
            if (size > 0.0f)
            {
                theCamera.orthographicSize = size;
            }
        }
    }

    void Awake()
    {
        active = this;
        // The camera is looked up in this order: the assigned field, then a Camera on this
        // GameObject, then Camera.main.
        if (!theCamera)
        {
            theCamera = GetComponent<Camera>();
            if (!theCamera)
            {
                theCamera = Camera.main;
            }
        }

        UpdateCamera();
    }
}
