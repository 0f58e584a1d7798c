/*
 * Runs one game at a time. Init records the instance as active. StartGame clears what the last run
 * spawned, parses startParam into id and mode, unpauses and calls _Start, whose default loads the
 * level named by id, restarts the music and emits game_start. GameOver stops the run once and
 * emits game_over, and AddCurScore emits the new total. Levels made by CreateLevel are tracked for
 * ResetGame, while cells are tracked only when passed to AddCell. Subclasses change behavior by
 * overriding the underscore hooks, which run after the base bookkeeping.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The running game. startParam is "ID" or "ID;MODE"; mode "0" (levels) when no mode is given.
/// Subclasses hook in through _Init, _Reset, _Start, _Stop and _Over.
/// </summary>
public class GameBase : BaseScript
{
    public static GameBase active;

    public string startParam = string.Empty;

    protected bool started;
    protected bool paused;
    protected int curScore;
    protected List<GameObject> cells = new List<GameObject>();
    protected List<GameObject> levels = new List<GameObject>();
    string id = string.Empty;
    string mode = "0";

    /// <summary>
    /// False when no instance is active or a destroyed one remains, since Unity's bool check on the
    /// object covers both cases.
    /// </summary>
    public static bool GameStarted { get { return active && active.started; } }
    public string Id { get { return id; } }
    public string Mode { get { return mode; } }
    public bool Started { get { return started; } }
    public bool Paused { get { return paused; } }
    // True while no game runs, so setting started again resumes play.
    public bool Over { get { return !started; } }

    public void SetStartParam(string param)
    {
        startParam = param;
    }

    public void StartGame()
    {
        ResetGame();
        string[] ps = startParam.Split(';');
        // Split always yields at least one part. "3;1" gives id "3" and mode "1", and "2" gives
        // mode "0". An empty startParam gives id "", which CreateLevel(string) cannot parse.
        id = ps[0];
        mode = ps.Length > 1 ? ps[1] : "0";
        PauseGame(false);
        started = true;
        _Start();
    }

    public void StopGame()
    {
        started = false;
        _Stop();
    }

    public void ResetGame()
    {
        CancelInvoke();
        for (int i = 0; i < levels.Count; i++)
        {
            // Entries already destroyed elsewhere test false and are skipped.
            if (levels[i]) Destroy(levels[i]);
        }
        for (int i = 0; i < cells.Count; i++)
        {
            if (cells[i]) Destroy(cells[i]);
        }
        levels.Clear();
        cells.Clear();
        curScore = 0;
        _Reset();
    }

    public void RestartGame()
    {
        StartGame();
    }

    public void PauseGame(bool pause)
    {
        paused = pause;
        // timeScale is global, so pausing freezes scaled time for every object, not just this
        // game.
        Time.timeScale = pause ? 0 : 1;
    }

    /// <summary>
    /// Result "0" is a win, "1" a loss; ignored when no game runs.
    /// </summary>
    public void GameOver(string result)
    {
        // StopGame clears started first, so a second GameOver in the same run does nothing.
        if (!started) return;
        StopGame();
        _Over(result);
        Common.EmitEvent("game_over", result);
    }

    public void AddCurScore(int n)
    {
        curScore += n;
        Common.EmitEvent("game_score_set", curScore);
    }

    public void PlayBgm()
    {
        App.Sound.StopMusic();
        App.Sound.PlayMusic(1001);
    }

    public void AddCell(GameObject go)
    {
        cells.Add(go);
    }

    public void RemoveCell(GameObject go)
    {
        cells.Remove(go);
    }

    public virtual GameObject CreateLevel(int id)
    {
        GameObject go = Instantiate((GameObject)App.Asset.Load("res://level/" + id), transform);
        levels.Add(go);
        return go;
    }

    public GameObject CreateLevel(string id)
    {
        return CreateLevel(int.Parse(id));
    }

    /// <summary>
    /// Creates "cell/NAME" under the game at pixel position x, y.
    /// </summary>
    public T CreateCell<T>(string name, float x, float y) where T : Component
    {
        // The instance is parented to the game but not added to cells. ResetGame destroys it only
        // if AddCell was called for it.
        GameObject go = Instantiate((GameObject)App.Asset.Load("res://cell/" + name), transform);
        Utility2d.SetPosition(go.transform, x, y);
        return go.GetComponent<T>();
    }

    public T CreateCell<T>(int n, float x, float y) where T : Component
    {
        return CreateCell<T>(n.ToString(), x, y);
    }

    private void ShowResult()
    {
        UIDialog.ShowDialog2(string.Format(Common.String(2004), curScore), Common.String(2005),
            Common.String(2006), () => { Common.EmitEvent("game_replay"); },
            Common.String(2007), () => { Common.EmitEvent("game_next"); });
    }

    protected virtual void _Init() { }
    protected virtual void _Reset() { }
    protected virtual void _Start()
    {
        CreateLevel(id);
        PlayBgm();
        Common.EmitEvent("game_start");
    }
    protected virtual void _Stop() { }
    protected virtual void _Over(string result) { }

    protected override void Init()
    {
        base.Init();
        active = this;
        _Init();
    }

    private void OnApplicationPause(bool pause)
    {
        // Only going into pause emits an event; resuming emits nothing.
        if (pause)
        {
            Common.EmitEvent("game_pause");
        }
    }
}
