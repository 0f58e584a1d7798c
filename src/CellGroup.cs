/*
 * Lays out a row of child cells from a digit string: each character is the road of the cell at the
 * same position, and cells past the string's end are hidden. Shapes are picked from
 * horizontalShapes by index, and Change steps that index left or right within bounds. Setting
 * ColorType recolors every cell and every child CellGun, so fired cells match the group.
 */
using UnityEngine;

public class CellGroup : BaseScript {
	public GameCell[] cells;
	public int initShapeIndex;
    public GameCell.ColorType initColor;
    public string[] horizontalShapes;

    string shape;
    int shapeIndex;
	public float cellMoveTime = 1;

	public string Shape{
		set{ SetShape (value); }
		get{ return shape; }
	}
    public GameCell.ColorType ColorType
    {
        set
        {
            for(int i = 0; i < cells.Length; i++)
            {
                cells[i].SetColor(value);
            }
            var guns = GetComponentsInChildren<CellGun>();
            for (int i = 0; i < guns.Length; i++)
            {
                guns[i].colorType = value;
            }
        }
        get { return cells[0].colorType; }
    }
	public void Reset(){
		for (int i = 0; i < cells.Length; i++) {
			cells [i].Reset ();
		}
		// Clearing the cached shape forces SetShape to reapply even when the initial string equals
		// the current one.
		shape = string.Empty;
        SetShape(initShapeIndex);
        if (initColor != GameCell.ColorType.None)
        {
            // The resolved color is stored back in initColor, so a Random setting is picked on the
            // first Reset and reused by later ones.
            initColor = GameCell.RandomColor(initColor);
            ColorType = initColor;
        }
    }
	public void SetShape(string s){
		if (shape != s) {
			shape = s;
            SetShape_(s);
		}
	}
    public void SetShape(int index)
    {
        shapeIndex = index;
        // shapeIndex is stored even when out of range, but the shape only changes for a valid
        // index.
        if(shapeIndex >= 0 && shapeIndex < horizontalShapes.Length)
        {
            string s = horizontalShapes[shapeIndex];
            SetShape(s);
        }
    }
    public void Change(Utility2d.Direction4 d)
    {
        switch (d)
        {
            case Utility2d.Direction4.Left:
                if (shapeIndex - 1 >= 0)
                {
                    SetShape(shapeIndex - 1);
                }
                break;
            case Utility2d.Direction4.Right:
                if (shapeIndex + 1 <= horizontalShapes.Length - 1)
                {
                    SetShape(shapeIndex + 1);
                }
                break;
        }
    }
	void SetShape_(string s){
		for (int i = 0; i < s.Length; i++) {
			if (i < cells.Length) {
				var cell = cells [i];
				// With four cells, "102" gives roads 1, 0 and 2 to the first three and hides the
				// fourth; a non-digit character makes int.Parse throw.
				cell.Road = int.Parse (s [i].ToString ());
				cell.gameObject.SetActive (true);
			}
		}
		for (int i = s.Length; i < cells.Length; i++) {
			cells [i].gameObject.SetActive (false);
		}
	}
	protected override void Init(){
		base.Init ();
		cells = GetComponentsInChildren<GameCell> ();
		for (int i = 0; i < cells.Length; i++) {
			var cell = cells [i];
			if (cell.moveTime == 0) {
				cell.moveTime = cellMoveTime;
			}
		}
		Reset ();
	}
}
