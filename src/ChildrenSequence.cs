/*
 * Applies a lane, color or visibility to child cells by a computed index, each time the object is
 * enabled and then every processInterval seconds. Process collects child cells, inactive ones
 * included, and filters them through ChildrenSelector. It then sets each child and counts the pass
 * in times.
 */
using UnityEngine;

public class ChildrenSequence : BaseScript {
	public enum Method{
		Road,
		Color,
		Active,
	}
	public enum SequenceType{
		Default,
		ByTimes,
		ByRandom,
	}
	public SequenceType sequenceType;
	public string sequenceParam = "0";
	public ChildrenSelector.SelectMethod selectMethod;
	public string selectParam = "0";
	public Method method;
	public string methodParam = "0";
	public float processInterval;
	GameCell[] children;
	int times;

	public void Process(){
		children = GetComponentsInChildren<GameCell> (true);
		children = ChildrenSelector.Select (children, selectMethod, selectParam);
		for (int i = 0; i < children.Length; i++) {
			var child = children [i];
			if (child)
				SetChild (child, i);
		}
		times ++;
	}
	void SetChild(GameCell c, int i){
		// ParseParam
		int max = 10000;
		int offset = 0;
		if (sequenceParam.Length > 0) {
			var parts = sequenceParam.Split (';');
			int iMax = int.Parse (parts [0]);
			if (iMax > 0) {
				max = iMax;
			}
			if (parts.Length > 1) {
				offset = int.Parse (parts [1]);
			}
		}
		switch (sequenceType) {
		case SequenceType.ByTimes:
			// ByTimes gives every child the same index, the pass count plus offset.
			i = times + offset;
			break;
		case SequenceType.ByRandom:
			i = Random.Range (0, max) + offset;
			break;
		}
		switch (method) {
		case Method.Road:
			i %= 3;
			c.road = i;
			break;
		case Method.Color:
			// methodParam picks a band of three in index2ColorTypes: 0 gives R, G, B and 1 gives
			// RG, RB, GB.
			int colorOffset = int.Parse(methodParam) * 3;
			i %= 3;
			c.SetColor(GameCell.Index2ColorType(colorOffset + i));
			break;
		case Method.Active:
			ChildrenSelector.SelectMethod selMethod = ChildrenSelector.SelectMethod.None;
			if(methodParam.Length > 0){
				selMethod = (ChildrenSelector.SelectMethod)int.Parse (methodParam);
			}
			switch (selMethod) {
			case ChildrenSelector.SelectMethod.None:
				// One child is visible per pass: with three children, pass 4 shows only the child
				// whose index is 1.
				int index = times % children.Length;
				c.gameObject.SetActive (index == i);
				break;
			case ChildrenSelector.SelectMethod.Disorder:
				c.gameObject.SetActive (0 == i);
				break;
			}
			break;
		}
	}
	protected override void Active(){
		base.Active ();
		if (processInterval > 0) {
			InvokeRepeating ("Process", processInterval, processInterval);
		}
	}
	void OnEnable(){
		Process ();
	}
}
