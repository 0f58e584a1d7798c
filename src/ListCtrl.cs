/*
 * Keeps an ordered list of item GameObjects under this transform and resizes this RectTransform to
 * fit them. Items are either made from itemPrefabs by type index or adopted from children already
 * present on activation. Add and Remove change the list and the sibling order, raise the item
 * events and set updateDirty. Update then calls UpdateShow, which recomputes the size at once for
 * Horizontal or Vertical, or at the end of the frame for Grid. With useItemCache on, removed items
 * whose names parse as type numbers are deactivated, moved last and pooled per type, and AddItem
 * reuses them before instantiating new ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 基于List的列表，而不是基于Content的Children
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("Framework/UI/ListCtrl", 100)]
public class ListCtrl : BaseScript
{
    /// <summary>
    /// 列表布局方向（为 Grid 在容器组件上设置为 UnityEngine.UI.GridLayoutGroup）
    /// </summary>
    public enum ListDirection
    {
        None = 0,

        /// <summary>
        /// 水平切换
        /// </summary>
        Horizontal = 1,
        
        /// <summary>
        /// 垂直切换
        /// </summary>
        Vertical = 2,

        /// <summary>
        /// 网格布局
        /// </summary>
        Grid = 3,
    }
    /// <summary>
    /// 选中项事件
    /// </summary>
    [Serializable]
    public class ItemEvent : UnityEvent<int, GameObject> { /* do nothing */ }

    /// <summary>
    /// 列表元素预设对象
    /// </summary>
    public GameObject[] itemPrefabs;
    
    /// <summary>
    /// 列表布局方向（为 Grid 在容器组件上设置为 UnityEngine.UI.GridLayoutGroup）
    /// </summary>
    public ListDirection direction;
    
    /// <summary>
    /// 列表元素的宽度是否与内容自适应（横向滚动时，行高自适应）
    /// </summary>
    public bool autoSize = true;

    /// <summary>
    /// 列表元素个数是否影响 View 尺寸（需要编辑器下组件手动设置）
    /// </summary>
    public bool autoExpand = true;

    /// <summary>
    /// 已创建创建列表元素可能是有必要的，建议开启。
    /// 采用缓存已创建过的元素，可以减少创建新对象的新能消耗，但会应用更多的内存。
    /// </summary>
    public bool useItemCache = true;

    /// <summary>
    /// 选中列表元素时调用的事件
    /// </summary>
    public ItemEvent onItemSelect;

    /// <summary>
    /// 列表元素初始化时调用的事件
    /// </summary>
    public ItemEvent onItemInit;

    /// <summary>
    /// 列表元素更新时调用的事件
    /// </summary>
    public ItemEvent onItemUpdate;

    /// <summary>
    /// 列表元素重置时调用的事件
    /// </summary>
    public ItemEvent onItemReset;

    /// <summary>
    /// List position is the item index passed to every event, and Add mirrors it into the sibling
    /// index.
    /// </summary>
    private List<GameObject> items = new List<GameObject>();
    // 采用列表。已经至 & 空闲的列表元素放到pause中（已连接到Hierarchy但关闭gameObject）
    private Dictionary<int, List<GameObject>> itemCaches = new Dictionary<int, List<GameObject>>();

    /// <summary>
    /// Set by Add and Remove and cleared by _UpdateShow; Update polls it so several changes in one
    /// frame cost one size recalculation.
    /// </summary>
    private bool updateDirty = false;
    /// <summary>
    /// Checked by UpdateShow and Update before starting a recalculation, and reset in _UpdateShow.
    /// </summary>
    private bool updating = false;

    public List<GameObject> Items { get { return items; } }

    public int ItemCount { get { return items.Count; } }

    /// <summary>
    /// 添加和显示列表元素到列表最后
    /// </summary>
    /// <param name="type">预设对象类型</param>
    /// <param name="i">插入到容器里的位置。最后为-1</param>
    /// <returns></returns>
    public GameObject Add(int type = 0, int i = -1)
    {
        // AddItem returns null when the type has no prefab; then nothing is added and the null is
        // returned to the caller.
        var go = AddItem(type);
        if (go)
        {
            Add(go, i);
        }
        return go;
    }

    /// <summary>
    /// 向列表中添加一个元素。会自然刷新界面上的元素 View
    /// </summary>
    /// <param name="go">列表元素对象</param>
    /// <param name="i">插入到容器里的位置。最后为-1</param>
    public void Add(GameObject go, int i = -1)
    {
        // -1 appends, and i is replaced by the old count so the sibling index and the events get
        // the real position: with 3 items, Add(go) uses i = 3.
        if (i == -1)
        {
            i = items.Count;
            items.Add(go);
        }
        else
        {
            // List.Insert throws ArgumentOutOfRangeException when i is below 0 or above the count.
            items.Insert(i, go);
        }

        // The sibling order follows the list order, so the layout group draws items in list order
        // and GetItemIndex's sibling index matches the list position.
        go.transform.SetSiblingIndex(i);
        // GetItemIndex walks up to the first ancestor with this tag to find the item root from any
        // child.
        go.tag = "UIItem";

        // Only one event fires for a new item: onItemInit takes precedence and onItemUpdate is the
        // fallback when onItemInit is null.
        if (onItemInit != null)
            onItemInit.Invoke(i, go);
        else if (onItemUpdate != null)
            onItemUpdate.Invoke(i, go);

        updateDirty = true;
    }

    /// <summary>
    /// 从试图中删除列表元素（的预设对象）
    /// </summary>
    /// <param name="i">列表元素位置，-1为清空列表</param>
    public void Remove(int i = -1)
    {
        // Get returns null for an out-of-range index, so an invalid i removes nothing.
        if (i != -1)
        {
            var go = Get(i);
            if (go)
                Remove(go);
        }
        else
        {
            // With caching, each item is pushed onto its type's pool in turn, so walking backwards
            // leaves item 0 on top and GetItemCache hands it out first. The list is cleared only
            // after the loop because DestroyItem does not touch it.
            for (int j = items.Count - 1; j >= 0; j--)
            {
                var go = items[j];
                DestroyItem(go);
            }
            items.Clear();
            updateDirty = true;
        }
    }

    /// <summary>
    /// 从列表中删除列表元素
    /// 会自然刷新界面上的元素 View
    /// </summary>
    /// <param name="go"></param>
    public void Remove(GameObject go)
    {
        // The item is paused before it leaves the list, so the onItemReset raised by PauseItem
        // still sees it in place in the hierarchy.
        DestroyItem(go);
        items.Remove(go);
        updateDirty = true;
    }

    /// <summary>
    /// 获取列表中的一个元素。
    /// 不会更新界面上的元素 View
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public GameObject Get(int i)
    {
        return (i >= 0 && i < items.Count) ? items[i] : null;
    }

    /// <summary>
    /// 获取当前的列表位置
    /// </summary>
    /// <param name="go"></param>
    /// <returns></returns>
    public int GetItemIndex(GameObject go)
    {
        // Climbs from go, which may be a button inside an item, to the nearest "UIItem" ancestor,
        // and returns that ancestor's sibling index, or -1 when none exists. Pooled items are
        // moved last, so live items keep the low indices.
        var t = go.transform;
        while (t && t.tag != "UIItem")
        {
            t = t.parent;
        }
        if (t)
        {
            return t.GetSiblingIndex();
        }
        return -1;
    }

    /// <summary>
    /// 刷新 View
    /// </summary>
    public void UpdateShow()
    {
        // With autoExpand off no resizing happens and updateDirty stays set, so Update calls back
        // here every frame and returns.
        if (!autoExpand) return;

        // Horizontal and Vertical sizes are summed from item sizes right away. Grid size is read
        // from GridLayoutGroup's minWidth and minHeight, so it is deferred to the end of the
        // frame. None does nothing.
        if (direction == ListDirection.Horizontal || direction == ListDirection.Vertical)
            _UpdateShow();
        else if (direction == ListDirection.Grid) {
            if (!updating)
            {
                StartCoroutine(UpdateShowCo());
            }
        }
    }

    /// <summary>
    /// 主要是设置尺寸
    /// </summary>
    /// <param name="go"></param>
    public void AddLayoutElement(GameObject go)
    {
        // An existing LayoutElement is kept as it is. A new one takes its preferred size from the
        // current sizeDelta: a 200 by 80 object gets preferredWidth 200 and preferredHeight 80.
        var le = go.GetComponent<LayoutElement>();
        if (!le)
        {
            le = go.AddComponent<LayoutElement>();
            var size = go.GetComponent<RectTransform>().sizeDelta;
            le.preferredWidth = size.x;
            le.preferredHeight = size.y;
        }
    }

    /// <summary>
    /// 这个方法由外部调用，而不是事件自动调用
    /// </summary>
    public void OnItemSelect()
    {
        // The selected object may be any descendant of an item; GetItemIndex resolves it to the
        // item's index.
        var go = UISystem.CurrentSelectedGameObject;
        if (onItemSelect != null && go)
            onItemSelect.Invoke(GetItemIndex(go), go);
    }

    public void UpdateItem(int i)
    {
        // For an invalid i, Get yields null and listeners receive that null.
        if (onItemUpdate != null)
            onItemUpdate.Invoke(i, Get(i));
    }

    public void UpdateAll()
    {
        for (int i = 0; i < items.Count; i++)
        {
            UpdateItem(i);
        }
    }

    /// <summary>
    /// 创建或从缓存中获取预设对象
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private GameObject AddItem(int type)
    {
        // The pool is tried first; only when it is empty is a new instance made.
        GameObject go = null;
        if (useItemCache)
        {
            go = GetItemCache(type);
            if (go)
            {
                return go;
            }
        }

        var prefab = GetPrefab(type);
        if (prefab)
        {
            go = Instantiate(prefab, transform);
            // The type number stored in the name is the pool key that DestroyItem and AddItemCache
            // parse back.
            go.name = type.ToString();
            // Activated here in case the prefab asset itself is inactive.
            go.SetActive(true);
            return go;
        }

        // Reached when type is outside itemPrefabs.
        Debug.LogError("item prefab is not set for type " + type + ".");
        return null;
    }

    /// <summary>
    /// 从缓存（标记删除的对象）中获取存在的元素对象
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private GameObject GetItemCache(int type)
    {
        // Pools are last-in, first-out. An emptied pool's key is removed, so a present key always
        // has at least one item.
        if (itemCaches.ContainsKey(type))
        {
            var items = itemCaches[type];
            if (items.Count > 0)
            {
                var go = items[items.Count - 1];
                items.RemoveAt(items.Count - 1);
                if (items.Count == 0)
                {
                    itemCaches.Remove(type);
                }

                // Reactivates the pooled item before returning it.
                PauseItem(go, false);
                return go;
            }
        }
        return null;
    }

    /// <summary>
    /// 添加到缓存（改变标记，不删除）
    /// </summary>
    /// <param name="go"></param>
    private void AddItemCache(GameObject go)
    {
        // DestroyItem has already checked with TryParse that the name is a number.
        var type = int.Parse(go.name);
        List<GameObject> items = null;
        if (!itemCaches.ContainsKey(type))
        {
            items = new List<GameObject>();
            itemCaches[type] = items;
        }
        else
        {
            items = itemCaches[type];
        }

        items.Add(go);
    }

    private void DestroyItem(GameObject go)
    {
        // Items adopted from the editor have no type number in their name, so they are not cached.
        int type;
        if (useItemCache && int.TryParse(go.name, out type))
        {
            PauseItem(go, true);
            AddItemCache(go);
        }
        else
        {
            // A delay of 0 removes the object at the end of the frame rather than immediately.
            Destroy(go, 0f);
        }
    }

    /// <summary>
    /// 从界面、操作中去掉预设对象
    /// </summary>
    /// <param name="go"></param>
    /// <param name="pause"></param>
    private void PauseItem(GameObject go, bool pause)
    {
        // Pausing raises onItemReset first, with the item's current sibling index. It then cancels
        // pending Invoke calls on every MonoBehaviour in the item and moves the item after all
        // live siblings.
        if (pause)
        {
            if (onItemReset != null)
            {
                var i = GetItemIndex(go);
                onItemReset.Invoke(i, go);
            }

            var mbs = go.GetComponentsInChildren<MonoBehaviour>();
            if (mbs != null)
            {
                for (int i = 0; i < mbs.Length; i++)
                {
                    mbs[i].CancelInvoke();
                }
            }
            go.transform.SetAsLastSibling();
        }
        // Pausing deactivates and resuming reactivates.
        go.SetActive(!pause);
    }

    private IEnumerator UpdateShowCo()
    {
        // Waits so the GridLayoutGroup values read by CalcSize belong to the finished frame.
        yield return new WaitForEndOfFrame();
        _UpdateShow();
    }
    private void _UpdateShow()
    {
        GetComponent<RectTransform>().sizeDelta = CalcSize();

        // Both flags are reset only after the size is written.
        updateDirty = false;
        updating = false;
    }

    protected override void Active()
    {
        base.Active();
        // Prefabs get their LayoutElements before any instance is made from them.
        InitLayout();
        // Children placed in the editor are adopted as items; they were not made through AddItem,
        // so their names are not type numbers and removing them destroys them.
        for (int i = 0, count = transform.childCount; i < count; i++)
        {
            var child = transform.GetChild(i);
            // Skips children added through Add before activation so they are not listed twice.
            if (items.Contains(child.gameObject)) continue; // already added before Start
            AddLayoutElement(child.gameObject);
            // Append with i = -1 moves each adopted child to the sibling index matching its list
            // position.
            Add(child.gameObject);
        }
    }

    private void InitLayout()
    {
        // The LayoutElement is added to the prefab assets themselves, so instances carry it
        // already.
        for (int i = 0; i < itemPrefabs.Length; i++)
        {
            var go = itemPrefabs[i];
            AddLayoutElement(go);
        }
    }

    private GameObject GetPrefab(int i)
    {
        // Out-of-range type indices give null, which AddItem reports as an error.
        return (i>=0 && i < itemPrefabs.Length) ? itemPrefabs[i] : null;
    }

    /// <summary>
    /// Horizontal sums item widths and keeps the tallest height. Vertical sums heights and keeps
    /// the widest width: heights 50 and 70, widths 120 and 100, spacing 4 and padding 5+5 give y =
    /// 50 + 70 + 4 + 10 = 134 and x = 120. With autoSize off, the cross axis keeps the current
    /// size.
    /// </summary>
    private Vector2 CalcSize()
    {
        Vector2 size = Vector2.zero;
        switch (direction)
        {
            case ListDirection.Horizontal:
                for (int i = 0; i < items.Count; i++)
                {
                    var item = items[i];
                    var v = GetItemSize(item);
                    size.x += v.x;
                    if (v.y > size.y)
                    {
                        size.y = v.y;
                    }
                }
                // Padding and spacing come from a HorizontalOrVerticalLayoutGroup on this object.
                var hGroup = GetComponent<HorizontalOrVerticalLayoutGroup>();
                // Spacing applies between items: 3 items of width 100, spacing 10, padding 5+5
                // give 300 + 10 + 20 = 330. With no items there is no spacing.
                size.x += hGroup.padding.horizontal + hGroup.spacing * Mathf.Max(items.Count - 1, 0);
                if (!autoSize)
                {
                    size.y = GetComponent<RectTransform>().sizeDelta.y;
                }
                break;
            case ListDirection.Vertical:
                for (int i = 0; i < items.Count; i++)
                {
                    var item = items[i];
                    var v = GetItemSize(item);
                    size.y += v.y;
                    if (v.x > size.x)
                    {
                        size.x = v.x;
                    }
                }
                var vGroup = GetComponent<HorizontalOrVerticalLayoutGroup>();
                size.y += vGroup.padding.vertical + vGroup.spacing * Mathf.Max(items.Count - 1, 0);
                if (!autoSize)
                {
                    size.x = GetComponent<RectTransform>().sizeDelta.x;
                }
                break;
            case ListDirection.Grid:
                var gGroup = GetComponent<GridLayoutGroup>();
                // Grid uses the GridLayoutGroup's computed minimum size and ignores item sizes.
                size.Set(gGroup.minWidth, gGroup.minHeight);
                break;
            default:
                break;
        }
        return size;
    }

    private Vector2 GetItemSize(GameObject item)
    {
        // Uses the LayoutElement's preferred size. Without a LayoutElement it falls back to
        // sizeDelta with a warning, and to zero when there is no RectTransform.
        Vector2 size = Vector2.zero;
        var le = item.GetComponent<LayoutElement>();
        if (le)
        {
            size.Set(le.preferredWidth, le.preferredHeight);
        }
        else
        {
            Debug.LogWarning("LayoutElement component is needed for the item.");
            var rt = item.GetComponent<RectTransform>();
            if (rt)
            {
                size = rt.sizeDelta;
            }
        }
        return size;
    }

    /// <summary>
    /// Applies pending changes once per frame.
    /// </summary>
    private void Update()
    {
        if (updateDirty && !updating)
        {
            UpdateShow();
        }
    }
}
