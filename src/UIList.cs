/*
 * Builds a list window from a prefab loaded asynchronously by name. The copy is placed under this
 * window, and its ListCtrl named "list" gets the four item callbacks. The title text and any item
 * prefabs are then set, and items are built from data. Setup and OnShow each fill the list only
 * when the other has already happened, so the items appear whichever comes first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics; //Debug
using UnityEngine;
using UnityEngine.UI;

public class UIList : UIWindow
{
    public string listPrefabName = "list";
    public string titleId = string.Empty;

    public GameObject[] listItemPrefabs;
    public ListCtrl list;
    public ArrayList data;

    public void OnItemSelect()
    {
        list.OnItemSelect();
    }

    protected GameObject goList;
    protected bool setupOver;

    protected virtual IEnumerator Setup()
    {
        yield return App.UI.GetUIPrefabAsync(listPrefabName);
        var prefab = (GameObject)App.UI.asyncObject;

        GameObject go = Instantiate(prefab, transform, false);
        goList = go;
        ListCtrl[] lists = go.GetComponentsInChildren<ListCtrl>();
        for (int i = 0; i < lists.Length; i++)
        {
            if (lists[i].name == "list")
            {
                list = lists[i];
                break;
            }
        }

        list.onItemSelect.AddListener(OnListSelect);
        list.onItemInit.AddListener(OnListInit);
        list.onItemUpdate.AddListener(OnListUpdate);
        list.onItemReset.AddListener(OnListReset);

        Transform title = go.transform.FindChild("title");
        title.GetComponent<TextLocalized>().SetText(titleId);

        // An empty listItemPrefabs keeps the prefab's own item prefabs.
        if(listItemPrefabs.Length > 0)
        {
            list.itemPrefabs = listItemPrefabs;
        }

        setupOver = true;
        if(IsShowing())
            UpdateData();
    }

    protected virtual void OnListSelect(int i, GameObject go)
    {
        var item = list.Get(i);
        if (item)
        {
            var itemData = item.GetComponent<UIListItem>();
            itemData.OnSelect(go.name);
        }
    }

    protected virtual void OnListInit(int i, GameObject go)
    {
        var item = list.Get(i);
        if (item)
        {
            var itemData = item.GetComponent<UIListItem>();
            itemData.OnInit(go.name);
        }
    }

    protected virtual void OnListUpdate(int i, GameObject go)
    {
        var item = list.Get(i);
        if (item)
        {
            var itemData = item.GetComponent<UIListItem>();
            itemData.OnUpdate(go.name);
        }
    }

    protected virtual void OnListReset(int i, GameObject go)
    {
        var item = list.Get(i);
        if (item)
        {
            var itemData = item.GetComponent<UIListItem>();
            itemData.OnReset(go.name);
        }
    }

    //内部数据
    protected virtual void UpdateData()
    {
        // Rebuilds all items on each call. data must be non-null, and each entry becomes one item
        // that knows its owning window.
        list.Remove(-1);

        for (int i = 0; i < data.Count; i++)
        {
            GameObject go = list.Add(0);
            UIListItem it = go.GetComponent<UIListItem>();
            it.uiList = this;
            it.SetData(data[i]);
        }
    }

    protected override void Init()
    {
        base.Init();
        // Setup runs as a coroutine, so list stays unset until the prefab has loaded.
        StartCoroutine(Setup());
    }

    public override void OnShow()
    {
        if (setupOver)
            UpdateData();
    }
}
