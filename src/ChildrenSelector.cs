/*
 * Post-processes a set of child components. Disorder reorders the array in place through
 * Common.ArraySort, and RemoveRandom destroys selectParam randomly chosen entries and returns the
 * survivors. Init applies the configured method to this object's children.
 */
using UnityEngine;
public class ChildrenSelector : BaseScript {
	public enum SelectMethod{
		None,
		Disorder,
		RemoveRandom,
	}
	public SelectMethod selectMethod = SelectMethod.Disorder;
	public string selectParam = "0";
	
	public static T[] Select<T>(T[] arr, SelectMethod selectMethod, string selectParam="0") where T : Component{
		T[] result = arr;
		switch (selectMethod) {
		case SelectMethod.Disorder:
			Common.ArraySort (arr);
			break;
		case SelectMethod.RemoveRandom:
			int count = int.Parse(selectParam);
			int[] idxArr = Common.RandomIndex(arr.Length, count);
			var remArr = new T[count];
			for (int i = 0; i < count; i++) {
				remArr [i] = arr [idxArr [i]];
			}
			for (int i = 0; i < count; i++) {
				Destroy(remArr[i].gameObject);
			}
			// Five entries with selectParam "2" give a three-slot result; Destroy is deferred to
			// the frame's end, so removed entries are filtered by IndexOf rather than by the bool
			// test.
			result = new T[arr.Length-count];
			int index = 0;
			for (int i = 0; i < arr.Length; i++) {
				if(arr[i] && System.Array.IndexOf(remArr, arr[i]) < 0){
					result[index++] = arr[i];
				}
			}
			break;
		default:
			break;
		}
		return result;
	}
	public void Select(){
		Select (transform.GetChildren (), selectMethod, selectParam);
	}
	protected override void Init(){
		base.Init ();
		Select ();
	}
}
