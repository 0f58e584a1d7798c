// Frame-driven timers behind Common.SetTimeout/SetInterval.
using System.Collections.Generic;
using UnityEngine;

public enum TimerState { Running, Die, Dead }

public class TimerBase
{
	public delegate void Callback(TimerState s);

	public int tag;
	public float life;
	public float elapsed;
	public bool infinite;
	public bool loop;
	public TimerState state;
	public Callback callback;
}

/// <summary>
/// When life has passed a timer calls back with Dead and is removed, or, when infinite, with Die
/// and then restarts (loop) or stays idle until removed.
/// </summary>
public class TimerMgr
{
	int lastTag = 0;
	Dictionary<int, TimerBase> timers = new Dictionary<int, TimerBase>();

	public int Add(float life, TimerBase.Callback cb, bool infinite, bool loop)
	{
		TimerBase t = new TimerBase { tag = ++lastTag, life = life, infinite = infinite, loop = loop, callback = cb };
		timers[t.tag] = t;
		return t.tag;
	}

	public void Remove(int tag)
	{
		timers.Remove(tag);
	}

	public TimerBase Get(int tag)
	{
		TimerBase t;
		timers.TryGetValue(tag, out t);
		return t;
	}

	public void Clear()
	{
		timers.Clear();
	}

	public void Update()
	{
		float dt = Time.deltaTime;
		// A snapshot, so callbacks may add or remove timers; removed ones are skipped.
		foreach (TimerBase t in new List<TimerBase>(timers.Values))
		{
			if (t.state != TimerState.Running || Get(t.tag) != t) continue;
			t.elapsed += dt;
			if (t.elapsed < t.life) continue;
			if (!t.infinite)
			{
				t.state = TimerState.Dead;
				Remove(t.tag);
			}
			else if (t.loop) t.elapsed -= t.life;
			else t.state = TimerState.Die;
			if (t.callback != null) t.callback(t.infinite ? TimerState.Die : TimerState.Dead);
		}
	}
}
