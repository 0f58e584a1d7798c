/*
 * Runs one play session for a player piece whose shape and colours change by magic strings. Eaten
 * pieces arrive as eat_cell events. They add score and, on boss levels, bullets in three colours,
 * which upward moves spend to fire the player's guns. A level may first show timed story text,
 * after which StoryEnd builds it. A loss may offer a rewarded video, whose reward revives the
 * player with nearby pieces cleared.
 */
using System.Collections.Generic;
using System.Diagnostics; //Debug
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GameSmall : GameBase
{
    public PlayerCell player;
    protected override void Init()
    {
        base.Init();
        Common.OnEvent("eat_cell", OnEatCell);

        Common.OnEvent("ads_rewarded", OnAdsRewarded);
        Common.OnEvent("ads_closed_video", OnAdsClosedVideo);
    }

    protected override void Remove()
    {
        base.Remove();
        Common.OffEvent("eat_cell", OnEatCell);

        Common.OffEvent("ads_rewarded", OnAdsRewarded);
        Common.OffEvent("ads_closed_video", OnAdsClosedVideo);
    }

    public void UseMagic(string magic)
    {
        if (!Over)
        {
            player.Transform(magic);
        }
    }

    public void UseSkill()
    {
        if (!Over)
        {
            player.UseSkill();
        }
    }

    public void ChangePlayer(Utility2d.Direction4 d)
    {
        if (!Over)
        {
            player.Change(d);
            if (d == Utility2d.Direction4.Up)
            {
                CheckFire();
            }
        }
    }

    public override GameObject CreateLevel(int id)
    {
        // Returns null while a story is shown, so callers must handle the null. StoryEnd calls
        // this again two seconds later with storyShowed set.
        if (!storyShowed && ShowStory())
        {
            return null;
        }

        GameObject go = base.CreateLevel(id);
        // Places the level's origin at twice the design half height minus the adapted one; for
        // example, a design of 640 and an adapted 700 give y = 580.
        float px = Utility2d.AdaptedScreenHalfHeight - Utility2d.DesignScreenHalfHeight;
        Utility2d.SetPosition(go.transform, 0, Utility2d.DesignScreenHalfHeight - px);

        go.name = "level" + id;
        return go;
    }

    /// <summary>
    /// 检查射击条件
    /// </summary>
    private void CheckFire()
    {
        // Every gun costs one bullet of each colour the current shape has, and firing needs enough
        // of all of them. Example: colours 0 and 2, two guns and bullets {3,0,2} fire and leave
        // {1,0,0}, while {3,0,1} fires nothing. A shape without any of the three colour bits never
        // fires.
        var gs = player.GetComponentsInChildren<CellGun>();
        int num = gs.Length;
        var type = player.CurCell.ColorType;
        bool hasType = false;
        bool canFire = true;
        for (int i = 0; i < 3; i++)
        {
            if ((type & (GameCell.ColorType)(1 << i)) != 0)
            {
                if (bullets[i] < num)
                {
                    canFire = false;
                    break;
                }
                hasType = true;
            }
        }

        if (hasType && canFire)
        {
            for (int i = 0; i < num; i++)
            {
                gs[i].Fire();
            }
            for (int i = 0; i < 3; i++)
            {
                if ((type & (GameCell.ColorType)(1 << i)) != 0)
                {
                    AddBullet(i, -num);
                }
            }
        }
    }

    private bool storyShowed;
    private bool ShowStory()
    {
        // Reads the level's config. A positive words value shows that story text and delays the
        // level; otherwise the story text is hidden and the level may be built at once.
        var json = App.Config.GetJson("level", Id);
        if (json != null)
        {
            int words = json["words"].AsInt;
            if (words > 0)
            {
                ShowWords(words);
                Invoke("StoryEnd", 2);
                return true;
            }
            else
            {
                ShowWords(0);
            }
        }
        else
        {
            ShowWords(0);
        }
        storyShowed = true;
        return false;
    }

    protected override void _Init()
    {
        Utility2d.SetPosition(player.transform, 0, - Utility2d.AdaptedScreenHalfHeight + 240 + 110);
    }

    protected override void _Reset()
    {
        base._Reset();
        player.Reset();
        storyShowed = false;
        for (int i = 0; i < bullets.Length; i++)
        {
            bullets[i] = 0;
        }
        reviveCount = 0;
    }

    protected override void _Start()
    {
        player.gameObject.SetActive(true);
        base._Start();
    }
    protected override void _Stop()
    {
        // Freezes every piece's physics body and hides the player. Cancelling StoryEnd keeps a
        // pending story from building a level after the stop.
        for (int i = 0; i < cells.Count; i++)
        {
            var g = cells[i];
            if (g)
            {
                var rbs = g.GetComponentsInChildren<Rigidbody2D>();
                for (int k = 0; k < rbs.Length; k++)
                {
                    rbs[k].Sleep();
                }
            }
        }
        player.gameObject.SetActive(false);
        CancelInvoke("StoryEnd");
    }

    protected override void _Over(string result)
    {
        App.Sound.PlayEffect(result == "0" ? 1002 : 1003);
        if (result == "0") //win
        {
            var ds = CreateCell<DestroySelf>("win", 0, Utility2d.AdaptedScreenHalfHeight);
            // Shows the result half a second before the win effect removes itself.
            Invoke("ShowResult", ds.Life - 0.5f);
        }
        else //lose
        {
            // A revive is offered while revives remain and a video is ready. Each dialog choice
            // cancels the three-second auto hide, which would otherwise close the dialog and show
            // the result.
            if (reviveCount < maxReviveTimes && SDKSystem.IsVideoReady())
            {
                var dlg = UIDialog.ShowDialog2(3026, 3025, 0, () => {
                    CancelInvoke("AutoHideVideoDlg");
                    ShowResultDelay(); }, 0, () => {
                        CancelInvoke("AutoHideVideoDlg");
                        // Cleared so that a revive follows only if an ads_rewarded event arrives
                        // before the video closes.
                        adsRewarded = false;
                        SDKSystem.ShowAd(AdsType.Video, true); //播放视频广告
                });

                dlg.Name = "dlg_show_video"; //设置名称，方便后面处理
                Invoke("AutoHideVideoDlg", 3);
            }
            else
            {
                SDKSystem.ShowAd(AdsType.Video, false); //播放视频广告
                ShowResultDelay();
            }
        }
    }

    private void AutoHideVideoDlg()
    {
        App.UI.Hide("dlg_show_video");
        ShowResultDelay();
    }

    private void ShowResultDelay()
    {
        Invoke("ShowResult", 1);
    }

    private void OnAdsClosedVideo(object p)
    {
        if (adsRewarded) //关闭后继续游戏
        {
            Invoke("_Revive", 1);
        }
        else
        {
            ShowResultDelay();
        }
    }

    private void OnAdsRewarded(object p)
    {
        adsRewarded = true;
    }

    private bool adsRewarded;
    //复活后角色周围ReviveClearDistance内的碎片消除
    public float ReviveClearDistance = 4.0f;
    public int maxReviveTimes = 3;
    private int reviveCount;
    private void _Revive()
    {
        reviveCount++;
        // Removes every non-EndPoint piece whose vertical distance to the player is within
        // ReviveClearDistance; for example, a player at y = -300 with distance 4 clears pieces
        // between -304 and -296.
        for (int i = 0; i < cells.Count; i++)
        {
            var g = cells[i];
            if (g)
            {
                var items = g.GetComponentsInChildren<GameCell>();
                for (var k = 0; k < items.Length; k++)
                {
                    var item = items[k];
                    if (item && item.gameObject && item.tag != "EndPoint") //可能在此时消除
                    {
                        if (Mathf.Abs(item.transform.position.y - player.transform.position.y) <= ReviveClearDistance)
                            Destroy(item.gameObject);
                    }
                }
                var rbs = g.GetComponentsInChildren<Rigidbody2D>();
                // Wakes the bodies put to sleep by _Stop and sets each piece's velocity back to
                // its AssignedSpeed.
                for (int k = 0; k < rbs.Length; k++)
                {
                    var rb = rbs[k];
                    rb.WakeUp();
                    var gc = rb.GetComponent<GameCell>();
                    if (gc)
                    {
                        rb.velocity = gc.AssignedSpeed;
                    }
                }
            }
        }
        player.gameObject.SetActive(true);
        player.Reset();
        PlayBgm();
        started = true;
        // Ends by opening the pause window through UIGame, which pauses only if the game reports
        // started and not paused, so play resumes from there.
        App.UI.GetWindow<UIGame>().OnBtnPause();
    }
    private void StoryEnd()
    {
        storyShowed = true;
        App.UI.GetWindow<UIGame>().ShowStory(0);
        CreateLevel(Id);
    }

    private void ShowWords(int id)
    {
        App.UI.GetWindow<UIGame>().ShowStory(id);
    }

    private int[] bullets = new int[3];

    // 轨迹上的块碰撞的时候触发
    private void OnEatCell(object p)
    {
        var gc = (GameCell)p;
        // Score per eaten piece is 1 in mode "0" and 5 in any other mode.
        int num = (Mode == "0") ? 1 : 5;
        bool addScore = true;
        // On boss levels a group-1 piece adds one bullet per colour bit it carries and scores only
        // if it has a CellGun; for example, colours 0 and 1 without a gun add a bullet to each and
        // give no score.
        if (LevelBase.active.isBoss && gc.group == 1) //是boss的时候，吃雷电or枪
        {
            var t = gc.colorType;
            for (int i = 0; i < 3; i++)
            {
                if ((t & (GameCell.ColorType)(1 << i)) != 0)
                {
                    AddBullet(i, 1);
                }
            }
            if (!gc.GetComponent<CellGun>())
            {
                addScore = false;
            }
        }

        if (addScore)
        {
            GameBase.active.AddCurScore(num);
            var ui = App.UI.GetWindow<UIGame>();
            ui.AddHud("+" + num, gc.transform.position);
        }
    }

    private void AddBullet(int i, int value = 1)
    {
        // Also called with a negative value to spend bullets; the new count is mirrored to the
        // matching UI text.
        bullets[i] += value;
        App.UI.GetWindow<UIGame>().SetBullet(bullets[i], i);
    }
}
