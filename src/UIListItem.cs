/*
 * Base for list rows: UIList calls its empty hooks on select, init, update and reset, and stores
 * each row's data through SetData.
 */
using System.Diagnostics; //Debug
using UnityEngine;

public class UIListItem : MonoBehaviour
{
    public UIList uiList;

    public object data;
    public virtual void OnSelect(string name)
    {
    }

    public virtual void OnInit(string name)
    {
    }

    public virtual void OnUpdate(string name)
    {
    }

    public virtual void OnReset(string name)
    {
    }

    public virtual void SetData(object d)
    {
        data = d;
    }
}
