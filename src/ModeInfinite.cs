/*
 * Feeds levels to the game in infinite mode and adds one point per second until the game is over.
 * Each chapters entry is a ';'-separated list of level names. A new level is created at activation
 * and on every end_line event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics; //Debug
using UnityEngine;

public class ModeInfinite : LevelBase
{
    public string[] chapters;
    private int chapter = 0;
    Dictionary<int, string[]> levels = new Dictionary<int, string[]>();

    private void Spawn()
    {
        // The first queue holds the first chapter's levels in the order given by
        // Common.RandomIndex.
        if (queue == null)
        {
            var level = levels[chapter];
            var si = Common.RandomIndex(level.Length);
            queue = new string[level.Length];
            for (int i = 0; i < si.Length; i++)
            {
                queue[i] = level[si[i]];
            }
        }

        if (queueIndex >= queue.Length)
        {
            chapter++;
            if (chapter >= levels.Count) chapter = levels.Count - 1;
            var level = levels[chapter];
            var select = 1;

            var si = Common.RandomIndex(level.Length - 1, select + 1);
            queue = new string[select + 1];
            for (int i = 0; i < si.Length; i++)
            {
                queue[i] = level[si[i]];
            }
            int index = UnityEngine.Random.Range(0, select + 1);
            queue[index] = level[level.Length - 1]; //选中一个混入boss level
            queueIndex = 0;
        }

        var l = queue[queueIndex++];
        GameBase.active.CreateLevel(l);
    }
    private string[] queue = null;
    private int queueIndex;
    private void OnEndline(object p)
    {
        Spawn();
    }

    protected override void Active()
    {
        base.Active();
        Common.OnEvent("end_line", OnEndline);
        for (int i = 0; i < chapters.Length; i++)
        {
            var strs = chapters[i].Split(';');
            levels[i] = strs;
        }
        Spawn();
        InvokeRepeating("AddScorePerSec", 1, 1);
    }

    private void AddScorePerSec()
    {
        if (GameBase.active.Over)
        {
            CancelInvoke("AddScorePerSec");
            return;
        }
        GameBase.active.AddCurScore(1);
    }

    protected override void Remove()
    {
        base.Remove();
        Common.OffEvent("end_line", OnEndline);
    }
}
