/*
 * Shows the start window once the app has started: at once if it already has, otherwise on the
 * app_start event.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainScene : BaseScript
{
    protected override void Active()
    {
        base.Active();
        if (!App.Started)
        {
            Common.OnEvent("app_start", OnAppStart);
        }
        else
        {
            OnAppStart(null);
        }
    }

    void OnAppStart(object p)
    {
        App.UI.Show("start");
    }
}
