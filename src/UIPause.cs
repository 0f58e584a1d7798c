using UnityEngine;

/// <summary>
/// Pause window: its buttons resume, replay or quit the running game.
/// </summary>
public class UIPause : UIWindow
{
    public void OnBtnResume()
    {
        Hide();
        Common.EmitEvent("game_resume");
    }

    public void OnBtnReplay()
    {
        Hide();
        Common.EmitEvent("game_replay");
    }

    public void OnBtnQuit()
    {
        Hide();
        Common.EmitEvent("game_resume");
        App.UI.Hide("game");
    }
}
