/*
 * Base for game systems: the default Prepare only marks the system prepared, and Unprepare clears
 * that flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SystemBase : BaseScript 
{
	bool prepared = false;

	public string Name { get; set; }

	public bool Prepared { get { return prepared; } }

    public virtual IEnumerator Prepare() { prepared = true; return null; }

	public void Unprepare() { prepared = false; }
}
