/*
 * Pages a ScrollRect by easing its normalizedPosition toward a target that lies exactly on a page.
 * Setup runs once: it derives pageSize from initPageSize or this RectTransform, and pageTotal from
 * the content size divided by pageSize. A page index is x + y * TotalPageX, with rows counted from
 * the top because normalizedPosition.y is 1 at the top. Dragging suspends the easing, and ending a
 * drag snaps the target to the nearest page. UpdateLogic lerps toward the target and raises onPage
 * when the page computed from the target changes.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 分页控件，
/// 基于 ScrollRect 组件
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("Framework/UI/PageCtrl", 100)]
[RequireComponent(typeof(ScrollRect))]
public class PageCtrl : BaseScript, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// 页变化的回调事件
    /// </summary>
    [Serializable]
    public class PageEvent : UnityEvent<int> { /* do nothing */ }

    /// <summary>
    /// 滚动组件，
    /// MContent 应为其容器
    /// </summary>
    public ScrollRect scrollRect;

    /// <summary>
    /// 页面大小，
    /// 若为 -1，则和页面容器的大小相同
    /// </summary>
    [Tooltip("Set to -1 to Page size.")]
    public Vector2 initPageSize = new Vector2(-1f, 0f);

    /// <summary>
    /// 翻页速度（Lerp speed），重要
    /// </summary>
    public float moveSpeed = 4f;

    /// <summary>
    ///  翻页灵敏度（延迟量）
    /// </summary>
    [Tooltip("Sensitivity of changing page")]
    public float sensitivity;
    
    /// <summary>
    /// 页变化的回调事件
    /// </summary>
    public PageEvent onPage;

    // 以下属计算出的中间参数
    protected Vector2 targetNormalizedPosition = new Vector2(0f, 1f);
    /// <summary>
    /// Holds fractional page counts that are rounded only when read: content 1000 wide with pages
    /// 400 wide gives 2.5, which Mathf.RoundToInt turns into 2.
    /// </summary>
    protected Vector2 pageTotal = Vector2.one;
    protected Vector2 pageSize = new Vector2(-1f, 0f);

    private bool dragging = false;
    private Vector2 startDragPosition = Vector2.zero;

    /// <summary>
    /// Starts at 0, so no onPage is raised for an initial page 0.
    /// </summary>
    private int lastPage;

    /// <summary>
    /// Guards the one-time setup; after later content changes, UpdateTotal must be called again.
    /// </summary>
    private bool setup = false;

    /// <summary>
    /// 页面总数
    /// </summary>
    public int TotalPage
    {
        get
        {
            // This is 0 when either axis rounds to 0.
            return TotalPageX * TotalPageY;
        }
    }

    /// <summary>
    /// 横向长度页面总数（默认头，值为 1）
    /// </summary>
    public int TotalPageX
    {
        get
        {
            return Mathf.RoundToInt(pageTotal.x);
        }
    }

    /// <summary>
    /// 纵向长度的页面总数（默认头，值为 1）
    /// </summary>
    public int TotalPageY
    {
        get
        {
            return Mathf.RoundToInt(pageTotal.y);
        }
    }

    /// <summary>
    /// 当前页
    /// </summary>
    public int CurPage
    {
        get {
            return GetCurPage();
        }
        set {
            SetCurPage(value);
        }
    }

    /// <summary>
    /// 控件是否可用
    /// </summary>
    public bool Enabled
    {
        get { return scrollRect.enabled; }
        set { scrollRect.enabled = value; }
    }

    /// <summary>
    /// 是否正在移动
    /// </summary>
    public bool Moving
    {
        get
        {
            var normalizedPosition = scrollRect.normalizedPosition;
            // Compares each axis against a 0.0001 tolerance.
            return Mathf.Abs(normalizedPosition.x - targetNormalizedPosition.x) > 0.0001
                || Mathf.Abs(normalizedPosition.y - targetNormalizedPosition.y) > 0.0001;
        }
    }

    /// <summary>
    /// 刷新总页数
    /// </summary>
    public void UpdateTotal()
    {
        // Only axes with a positive page size are recomputed; the other keeps its previous value,
        // which is 1 by default.
        var v = scrollRect.content.GetComponent<RectTransform>().sizeDelta;
        if (pageSize.x > 0)
        {
            pageTotal.x = v.x / pageSize.x;
        }
        if (pageSize.y > 0)
        {
            pageTotal.y = v.y / pageSize.y;
        }
    }

    /// <summary>
    /// 设置当前页
    /// </summary>
    /// <param name="i">页面下标</param>
    /// <param name="move">是否开发移动过程</param>
    public virtual void SetCurPage(int i, bool move = true)
    {
        // Setup lets this work even when it is called before activation.
        Setup();
        // Content under half a page has no pages to go to.
        if (TotalPage == 0)
            return;
        // With 3 columns and 2 rows, i = 4 gives curX 1 and curY 0, so the target is (0.5, 0), the
        // bottom row; i = 0 gives curY 1 and normY 1, the top row.
        i = Mathf.Clamp(i, 0, TotalPage - 1);
        int totalX = TotalPageX;
        int totalY = TotalPageY;
        int curX = i % totalX;
        int curY = totalY - 1 - i / totalX;// 因为normalizedPosition的Y分量方向与计算相反
        // An axis with a single page maps to 0.
        float normX = (totalX > 1) ? curX / ((float)totalX - 1) : 0f;
        float normY = (totalY > 1) ? curY / ((float)totalY - 1) : 0f;
        targetNormalizedPosition.Set(normX, normY);
        // With move false the scroll position jumps at once; otherwise UpdateLogic eases toward
        // the target.
        if (!move)
        {
            scrollRect.normalizedPosition = targetNormalizedPosition;
        }
    }

    /// <summary>
    /// 获取页。页是 content 的子元素
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="i"></param>
    /// <returns></returns>
    public T GetPage<T>(int i)
    {
        var content = scrollRect.content.transform;
        if (i >= 0 && i < content.childCount) {
            // This returns default(T), null for references, when i is out of range, and
            // GetComponent's null when the child lacks T.
            return content.GetChild(i).GetComponent<T>();
        }
        return default(T);
    }

    /// <summary>
    /// 获取当前页
    /// </summary>
    /// <returns></returns>
    protected virtual int GetCurPage()
    {
        // This inverts SetCurPage: with 3 columns and 2 rows, the target (0.5, 0) gives x = 1, y =
        // 1 - 0 = 1 and page 1 + 1 * 3 = 4.
        int x = pageSize.x != 0 ? Mathf.RoundToInt(targetNormalizedPosition.x * (TotalPageX - 1)) : 0;
        // y 方向的内容尺寸是反方向的
        int y = pageSize.y != 0 ? (TotalPageY - 1) - Mathf.RoundToInt(targetNormalizedPosition.y * (TotalPageY - 1)) : 0;
        return x + y * TotalPageX;
    }

    /// <summary>
    /// 确定 targetNormalizedPosition
    /// </summary>
    private void MoveToNear()
    {
        var normalizedPosition = scrollRect.normalizedPosition;
        if (sensitivity > 0)
        {
            // Sensitivity extrapolates the drag. Starting at 0 and ending at 0.2 with sensitivity
            // 2 gives 0.6, which with 3 pages rounds to 0.5 (page 1). Without it, 0.2 rounds to
            // page 0.
            normalizedPosition += (normalizedPosition - startDragPosition) * sensitivity;
        }
        
        if (pageSize.x > 0)
        {
            var pageMax = Mathf.RoundToInt(pageTotal.x) - 1;
            // The target is snapped to the nearest multiple of 1 / pageMax. With one page or
            // fewer, the axis stays at 0.
            targetNormalizedPosition.x = (pageMax > 0) ? Mathf.Round((normalizedPosition.x) * pageMax) / pageMax : 0f;
            targetNormalizedPosition.x = Mathf.Clamp(targetNormalizedPosition.x, 0f, 1f);
        }
        else
        {
            targetNormalizedPosition.x = 0f;
        }
        if (pageSize.y > 0)
        {
            var pageMax = Mathf.RoundToInt(pageTotal.y) - 1;
            targetNormalizedPosition.y = (pageMax > 0) ? Mathf.Round((normalizedPosition.y) * pageMax) / pageMax : 0f;
            targetNormalizedPosition.y = Mathf.Clamp(targetNormalizedPosition.y, 0f, 1f);
        }
        else
        {
            targetNormalizedPosition.y = 0f;
        }
    }

    /// <summary>
    /// 确定 pageSize
    /// </summary>
    private void UpdatePageSize()
    {
        var v = GetComponent<RectTransform>().sizeDelta;
        // -1 means one page equals this object's own size on that axis.
        if (initPageSize.x == -1f)
            pageSize.x = v.x;
        else
            pageSize.x = initPageSize.x;
        if (initPageSize.y == -1f)
            pageSize.y = v.y;
        else
            pageSize.y = initPageSize.y;

        if (pageSize.y == 0)
        {
            // The default initPageSize.y of 0 disables vertical paging, and the y target is pinned
            // to 0.
            targetNormalizedPosition.y = 0; // 垂直无翻页
        }
    }
    
    private void Setup()
    {
        if (!setup)
        {
            setup = true;
            UpdatePageSize();
            UpdateTotal();
        }
    }

    /// <summary>
    /// 开始拖拽事件
    /// </summary>
    /// <param name="eventData"></param>
    public void OnBeginDrag(PointerEventData eventData)
    {
        dragging = true;
        // Records the drag start so that MoveToNear can apply sensitivity.
        startDragPosition = scrollRect.normalizedPosition;
    }

    /// <summary>
    /// 结束拖拽事件
    /// </summary>
    /// <param name="eventData"></param>
    public void OnEndDrag(PointerEventData eventData)
    {
        dragging = false;
        MoveToNear();
    }

    protected override void Init()
    {
        base.Init();
        if (!scrollRect)
        {
            // Falls back to the ScrollRect on the same object, which RequireComponent guarantees.
            scrollRect = GetComponent<ScrollRect>();
        }
    }

    protected override void Active()
    {
        base.Active();
        Setup();
    }

    protected override void UpdateLogic()
    {
        base.UpdateLogic();
        // Easing is skipped while dragging so the ScrollRect follows the pointer. t = deltaTime *
        // moveSpeed: at 60 fps with speed 4, each frame covers about 6.7% of the remaining
        // distance.
        if (!dragging && TotalPage > 0)
        {
            scrollRect.normalizedPosition = Vector2.Lerp(scrollRect.normalizedPosition, targetNormalizedPosition, Time.deltaTime * moveSpeed);
        }

        // The page is derived from the target, so onPage fires when a new target is chosen, not
        // when the animation arrives.
        var curPage = CurPage;
        if (lastPage != curPage)
        {
            lastPage = curPage;
            if (onPage != null)
                onPage.Invoke(curPage);
        }
    }
}
