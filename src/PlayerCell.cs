/*
 * Holds a player built from alternative cell groups, with one group active at a time. Magic
 * strings switch and colour the groups, and direction changes steer the active one.
 */
using System.Diagnostics; //Debug
using UnityEngine;

public class PlayerCell : BaseScript
{
    public CellGroup[] cellGroups; //3种类型的块
    private int curCellGroup; //当前块，默认第0个

    public CellGroup CurCell { get { return cellGroups[curCellGroup]; } }

    public void Transform(int i)
    {
        if (curCellGroup != i && i >= 0 && i < cellGroups.Length)
        {
            cellGroups[curCellGroup].gameObject.SetActive(false);
            curCellGroup = i;
            cellGroups[curCellGroup].gameObject.SetActive(true);
        }
    }

    public void Transform(string magic)
    {
        // Each character must be a digit. The string's length picks the group and each digit sets
        // one colour bit. Example: "02" activates group 1 with bits 0 and 2; "00" gives group 1
        // with bit 0 only.
        if (magic.Length == 0) return;
        int length = magic.Length;
        Transform(length - 1);
        var type = GameCell.ColorType.None;
        for (int i = 0; i < length; i++)
        {
            type |= (GameCell.ColorType)(1 << int.Parse(magic[i].ToString()));
        }

        CurCell.ColorType = type;
    }

    public void UseSkill()
    {
        Log("use skill");
    }

    //改变吃块角色的方向，根据传递来的参数，上下左右
    public void Change(Utility2d.Direction4 d)
    {
        CurCell.Change(d);
    }

    public void Reset()
    {
        for (int i = 0; i < cellGroups.Length; i++)
        {
            cellGroups[i].Reset();
        }
        Transform(0);
    }
}
