/*
 * Drives the in-game window: showing it starts the game with the window's parameter, and hiding it
 * stops and resets the game. Touch slides, keyboard axes and fire buttons become direction changes
 * and magic strings for GameSmall. Magic button add and release events are heard only while the
 * window is shown. Game events keep the level, score, bullet, story and floating score texts
 * current and route pause, resume, replay and next requests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics; //Debug
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIGame : UIWindow
{
    public TextLocalized textLevel;
    public TextLocalized textScore;
    public Animation animMaskOver;
    public GameObject textPrefab;
    public TextLocalized textStory;
    public Text[] textBullets;

    private int eat;

    public void OnBtnPause()
    {
        var game = GameBase.active;
        // Pausing happens only in a started, unpaused game, so a repeated request does not reopen
        // the pause window.
        if (!game.Paused && game.Started)
        {
            game.PauseGame(true);
            App.UI.Show("pause");
        }
    }

    public void OnDoubleClick()
    {
        GameSmall small = (GameSmall)GameBase.active;
        small.UseSkill();
    }

    private float lastX;
    private float lastY;
    public void OnSlide(Utility2d.Direction4 d)
    {
        GameSmall game = (GameSmall)GameBase.active;
        game.ChangePlayer(d);
    }

    private string magic = string.Empty;
    public void OnMagicAdd(object p)
    {
        // Each button adds its index digit while a game runs; for example, buttons 0 then 2 give
        // "02".
        if(GameBase.GameStarted)
        {
            ButtonMagic bm = (ButtonMagic)p;
            magic += bm.Index;
        }
    }

    public void OnMagicEnd(object p)
    {
        if (GameBase.GameStarted)
        {
            GameSmall game = (GameSmall)GameBase.active;
            game.UseMagic(magic);
        }
        // Cleared even when no game runs, so an unfinished gesture never carries over.
        magic = string.Empty;
    }

    public void AddHud(string s, Vector3 pos)
    {
        GameObject go = Instantiate(textPrefab, transform.FindChild("objs"));
        Text text = go.GetComponent<Text>();
        text.text = s;
        go.transform.position = pos;
        go.SetActive(true);

        Transform t = go.transform;
        // Waits 0.2 s, rises 30 units over 0.2 s, fades for 0.2 s, then is destroyed, about 0.6 s
        // in all.
        DOTween.Sequence().AppendInterval(0.2f).Append(t.DOLocalMoveY(t.localPosition.y + 30, 0.2f)).AppendCallback(() =>
          {
              text.CrossFadeAlpha(0, 0.2f, false);
          }).AppendInterval(0.2f).
          AppendCallback(() => { Destroy(go); });
    }

    public void ClearHud()
    {
        Transform[] ts = transform.FindChild("objs").GetChildren();
        for (int i = 0; i < ts.Length; i++)
        {
            Destroy(ts[i].gameObject);
        }
    }

    public void ShowStory(int id)
    {
        textStory.gameObject.SetActive(id > 0);
        if (id > 0)
        {
            textStory.SetText(id);
            int instanceId = textStory.GetInstanceID();
            // Tweens are tagged with the text's instance id. A new story therefore stops the
            // previous animation, then restarts from full opacity at the world origin.
            DOTween.Kill(instanceId);
            var t = textStory.transform;
            t.position = Vector3.zero;
            t.GetComponent<Text>().CrossFadeAlpha(1, 0, false);
            DOTween.Sequence().AppendInterval(0.6f).Append(t.DOLocalMoveY(t.localPosition.y - 30, 1.4f)).AppendCallback(() =>
            {
                t.GetComponent<Text>().CrossFadeAlpha(0, 0.2f, false);
            }).SetId(instanceId);
        }
    }

    public void SetBullet(int num, int i)
    {
        textBullets[i].text = num.ToString();
    }

    public void ClearBullet()
    {
        // Boss levels start the bullet counts at "0"; other levels show blank counts.
        string text = LevelBase.active && LevelBase.active.isBoss ? "0" : string.Empty;
        for (int i = 0; i < textBullets.Length; i++)
        {
            textBullets[i].text = text;
        }
    }

    public override void OnShow()
    {
        var game = GameBase.active;
        game.startParam = Param;
        game.StartGame();
        
        Common.OnEvent("button_magic_add", OnMagicAdd);
        Common.OnEvent("button_magic_up", OnMagicEnd);
    }
    public override void OnHide()
    {
        var game = GameBase.active;
        game.StopGame();
        game.ResetGame();

        // Level mode returns to the level list after the game is hidden, other modes to the start.
        if (GameBase.active.Mode == "0")
        {
            App.UI.Show("level");
        }
        else
        {
            App.UI.Show("start");
        }

        Common.OffEvent("button_magic_add", OnMagicAdd);
        Common.OffEvent("button_magic_up", OnMagicEnd);
    }

    private void OnGamePause(object p)
    {
        OnBtnPause();
    }

    private void OnGameReplay(object p)
    {
        var game = GameBase.active;
        game.RestartGame();
    }

    private void OnGameResume(object p)
    {
        var game = GameBase.active;
        game.PauseGame(false);
    }

    private void OnGameNext(object p)
    {
        var game = GameBase.active;
        if (game.Mode == "0")
        {
            UILevel ui = (UILevel)App.UI.GetWindow("level", false);
            // Mode "0" moves to the next level id while it is below totalLevel. Past the last
            // level, or in other modes, the current game restarts; for example, Id "4" with
            // totalLevel 5 restarts.
            int id = int.Parse(GameBase.active.Id) + 1;
            if (id < ui.totalLevel)
            {
                game.SetStartParam(id.ToString());
                game.StartGame();
                return;
            }
        }
        game.RestartGame();
    }

    private void OnGameStart(object p)
    {
        ClearHud();
        ClearBullet();
        textLevel.SetTextFormat(GameBase.active.Id);

        JSONNode json = App.Config.GetJson("level", GameBase.active.Id);
        textScore.gameObject.SetActive(true);
        // Mode "0" shows the score against the level's eat target using two format arguments;
        // other modes show the score alone.
        if (GameBase.active.Mode == "0")
        {
            eat = json["eat"].AsInt;
            textScore.textId = "3006";
            textScore.SetTextFormat(0, eat);
        }
        else
        {
            textScore.textId = "2003";
            textScore.SetTextFormat(0);
        }

        if(GameBase.active.Mode == "0")
        {
            int guide = json["guide"].AsInt;
            // The guide opens only when the level's guide value is not below zero and exceeds the
            // stored guide record, which defaults to -1; for example, guide 2 with record 1 shows
            // guide "2".
            if (guide >= 0 && Record.Get("guide", -1) < guide)
            {
                var guideName = json["guide"];
                App.UI.Show("guide", (string)guideName);
            }
        }
    }

    private void OnGameOver(object p)
    {
        string result = (string)p;
        if (result == "1") //failed
        {
            animMaskOver.Play();
        }
    }

    private void OnGameSetScore(object p)
    {
        // The score event carries an int; mode "0" keeps showing the eat target read at the last
        // game start.
        int score = (int)p;
        if(GameBase.active.Mode == "0")
        {
            textScore.SetTextFormat(score, eat);
        }
        else
        {
            textScore.SetTextFormat(score);
        }
    }

    protected override void Init()
    {
        base.Init();
        Common.OnEvent("game_pause", OnGamePause);
        Common.OnEvent("game_replay", OnGameReplay);
        Common.OnEvent("game_resume", OnGameResume);
        Common.OnEvent("game_next", OnGameNext);
        Common.OnEvent("game_start", OnGameStart);
        Common.OnEvent("game_over", OnGameOver);
        Common.OnEvent("game_score_set", OnGameSetScore);
    }

    protected override void Remove()
    {
        base.Remove();
        Common.OffEvent("game_pause", OnGamePause);
        Common.OffEvent("game_replay", OnGameReplay);
        Common.OffEvent("game_resume", OnGameResume);
        Common.OffEvent("game_next", OnGameNext);
        Common.OffEvent("game_start", OnGameStart);
        Common.OffEvent("game_over", OnGameOver);
        Common.OffEvent("game_score_set", OnGameSetScore);
    }

    private void UpdateInput()
    {
        Utility2d.Direction4 d = Utility2d.Direction4.None;
        float hv = Input.GetAxis("Horizontal");
        float vv = Input.GetAxis("Vertical");
        // An axis gives a direction only on an edge, when its product with the last stored value
        // is zero or negative. Example: last 0, now 0.3 gives Right and stores 0.3; a next value
        // of 0.8 gives 0.24 and nothing fires; returning to 0 stores 0 so the next push fires
        // again.
        if (hv * lastX <= 0)
        {
            if (hv < 0)
            {
                d = Utility2d.Direction4.Left;
            }
            else if (hv > 0)
            {
                d = Utility2d.Direction4.Right;
            }
            lastX = hv;
        }
        // Checked after the horizontal axis, so a vertical edge in the same frame replaces the
        // horizontal direction.
        if (vv * lastY <= 0)
        {
            if (vv < 0)
            {
                d = Utility2d.Direction4.Down;
            }
            else if (vv > 0)
            {
                d = Utility2d.Direction4.Up;
            }
            lastY = vv;
        }
        if (d != Utility2d.Direction4.None)
        {
            OnSlide(d);
        }
        // Fire buttons append magic digits 0 to 2 the way the magic buttons do, and releasing any
        // of them ends the gesture.
        if (Input.GetButtonDown("Fire1"))
        {
            magic += "0";
        }
        if (Input.GetButtonDown("Fire2"))
        {
            magic += "1";
        }
        if (Input.GetButtonDown("Fire3"))
        {
            magic += "2";
        }
        if (Input.GetButtonUp("Fire1") || Input.GetButtonUp("Fire2") || Input.GetButtonUp("Fire3"))
        {
            OnMagicEnd(null);
        }
    }

    protected override void UpdateLogic()
    {
        base.UpdateLogic();
        UpdateInput();
    }
}
