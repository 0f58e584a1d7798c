/*
 * Spawns a cell at the gun's position with this gun's size, color and speed, copying group and
 * layer from its own GameCell.
 */
using UnityEngine;

public class CellGun : BaseScript {
	public GameCell.ColorType colorType = GameCell.ColorType.None;
	public int size = 1;
	public Vector2 speed = new Vector2(0, -2.5f);
	public void Fire(){
		var cell = GameBase.active.CreateCell<GameCell> (0, 0, 0);
		cell.transform.position = transform.position;
		// -2 is the road value SetRoad ignores, so the spawned cell is not snapped to a lane.
		cell.road = -2;
		cell.size = size;
		cell.colorType = colorType;
		cell.Speed = speed;
		GameCell selfCell = GetComponent<GameCell> ();
		cell.group = selfCell.group;
		cell.gameObject.layer = selfCell.gameObject.layer;
	}
}
