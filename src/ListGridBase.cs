/*
 * Shows a long scrolling NGUI list with a small pool of item objects instead of one object per
 * data entry. A first object stays at slot 0, a last object sits at the final data slot, and a
 * middle pool is shifted by whole pool lengths as the panel scrolls, then given the data for its
 * new slot. setData hides everything and starts the Update state machine, which places one object
 * per mAddSlotTime, runs an optional end action, then idles and recycles items each frame.
 * UpdateData swaps data in place when the list is already drawn and idle.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UIGrid))]
public abstract class ListGridBase : MonoBehaviour {
    protected UIScrollView mScrollView;
    protected UIPanel mPanel;
    protected Transform mPanelTrans;
    protected Transform mTrans;
    /// <summary>
    /// Widget the size of the clip region, created in Awake under the panel, so the content bounds
    /// the scroll view measures cover at least the whole view even when the items take less room.
    /// </summary>
    protected GameObject mDefaultArea;
    
    public float cellWidth = 100.0f;
    public float cellHeight = 100.0f;
	/// <summary>
	/// Clip region width and height are read once in Awake, so a later change to the panel size is
	/// not picked up.
	/// </summary>
	protected float mScrollWidth;
    protected float mScrollHeight;

    public GameObject listItem;
    public GameObject endLineObject;

    /// <summary>
    /// Middle pool currently laid out between the first and last objects; once items have been
    /// recycled its order is not slot order.
    /// </summary>
    protected List<ListObjectBase> mListObjectList = new List<ListObjectBase>();
    /// <summary>
    /// Middle objects from earlier draws, kept hidden for reuse; SetListSequence2 and UpdateData
    /// take entry i for pool position i before instantiating new ones.
    /// </summary>
    protected List<ListObjectBase> mCacheListObjectList = new List<ListObjectBase>();
    /// <summary>
    /// Always placed at slot 0, and the only object allowed data index 0.
    /// </summary>
    protected ListObjectBase mFirstListObject;
    /// <summary>
    /// Placed at the last data slot (count - 1); _SetItemData accepts it only there.
    /// </summary>
    protected ListObjectBase mLastListObject;
    protected List<ListDataBase> mDataList = new List<ListDataBase>();
    /// <summary>
    /// First pool slot index last applied by _SetIndex; setData resets it to 0.
    /// </summary>
    protected int mIndex = 0;
    /// <summary>
    /// Panel position when items were last laid out; _SetIndex compares against it to choose
    /// between wrapping and a full reposition.
    /// </summary>
    protected Vector3 mPanelPosition = Vector3.zero;
    /// <summary>
    /// Objects to draw, first and last included: min(visible count + spares, data count).
    /// </summary>
    private int mItemN;
    /// <summary>
    /// Data count at the last draw; SetSelectedIndex clamps against it.
    /// </summary>
    private int mDataN;
    
    /// <summary>
    /// Seconds between placing successive items during Drawing.
    /// </summary>
    protected float mAddSlotTime = 0.07f;
    /// <summary>
    /// Run once in the End state and then cleared; used to scroll to a requested index after
    /// drawing.
    /// </summary>
    protected Action mSetItemEndAction;

    protected Status mStatus;
    /// <summary>
    /// Time after which the next Drawing step may run.
    /// </summary>
    protected float mListDrawDelayTime;
    protected float mListDrawDelayTimer;
    [HideInInspector]
    private int mDumpItemN = 2;
    private int mShowItemN;

    public enum Status {
        Idle,
        Start,
        Drawing,
        End
    }
    public UIScrollView.Movement currentMovement {
        get {
            return mScrollView.movement;
        }
    }
    /// <summary>
    /// Vertical: floor(panel y / cellHeight), e.g. y 250 with cellHeight 100 gives 2. Horizontal
    /// negates x because the panel moves left as content scrolls, so x -250 also gives 2.
    /// </summary>
    public int currentIndex {
        get {
            int index = 0;
            if (currentMovement != UIScrollView.Movement.Horizontal) {
                // 縦スクロール
                index = Mathf.FloorToInt(mPanelTrans.localPosition.y / cellHeight);
            } else {
                // 横スクロール
                index = Mathf.FloorToInt(-mPanelTrans.localPosition.x / cellWidth);
            }
            return index;
        }
    }
    /// <summary>
    /// Needs a UIScrollView on this object or a parent, with a UIPanel on the same object; z of the
    /// final clip region is its width and w is its height.
    /// </summary>
    public virtual void Awake() {
        mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        mPanel = mScrollView.GetComponent<UIPanel>();
        mPanelTrans = mPanel.transform;
        mScrollWidth = mPanel.finalClipRegion.z;
        mScrollHeight = mPanel.finalClipRegion.w;
        mTrans = transform;
        if (mDefaultArea == null) {
            mDefaultArea = new GameObject("DefaultArea");
            mDefaultArea.layer = gameObject.layer;
            mDefaultArea.transform.parent = mPanelTrans;
            mDefaultArea.transform.localScale = Vector3.one;
            mDefaultArea.transform.localPosition = Vector3.zero;
            UIWidget defaultWidget = mDefaultArea.AddComponent<UIWidget>();
            defaultWidget.width = Mathf.RoundToInt(mScrollWidth);
            defaultWidget.height = Mathf.RoundToInt(mScrollHeight);
        }
    } 

    /// <summary>
    /// Called each Idle frame with the scroll index. A jump of more than two cells since the last
    /// layout re-lays the whole pool in order; a smaller move that changes the index only wraps
    /// items that left the view.
    /// </summary>
    private void _SetIndex(int newIndex) {
        bool isReset = false;
        if (currentMovement != UIScrollView.Movement.Horizontal) {
            // 縦スクロール
            isReset = Mathf.Abs(mPanelPosition.y - mPanelTrans.localPosition.y) > cellHeight * 2;
        } else {
            isReset = Mathf.Abs(mPanelPosition.x - mPanelTrans.localPosition.x) > cellWidth * 2;
        }
        // The upper bound leaves room for the whole pool before the last slot, e.g. 100 data items
        // and a pool of 10 give 0 to 89.
        newIndex = Mathf.Clamp(newIndex, 0, mDataList.Count - mListObjectList.Count - 1);
        if (isReset) {
            mIndex = newIndex;
            _Reposition();
        } else if (mIndex != newIndex) {
           mIndex = newIndex;
           _SetPosition();
        }
    }
    /// <summary>
    /// Lays the pool out in consecutive slots from mIndex and refreshes each item's data. At mIndex
    /// 0, slot 0 belongs to the first object, so the pool starts at slot 1; otherwise it starts at
    /// mIndex. The closing _SetPosition wraps any item that is still outside the view.
    /// </summary>
    private void _Reposition() {
        int dumpN = 0;
        if (mIndex == 0) {
            dumpN++;
        }
        for (int i = 0; i < mListObjectList.Count; i++) {
            if (currentMovement != UIScrollView.Movement.Horizontal) {
                // 縦スクロール
                mListObjectList[i].TransformCached.localPosition = new Vector3(
                    0.0f, -(mIndex + dumpN) * cellHeight, 0.0f
                );
            } else {
                // 横スクロール
                mListObjectList[i].TransformCached.localPosition = new Vector3(
                    (mIndex + dumpN) * cellWidth, 0.0f, 0.0f
                );
            }
            _SetItemData(mListObjectList[i], true);
            dumpN++;
        }

        _SetPosition();
    }
    /// <summary>
    /// Shifts each pool item by one pool length (pool count times cell size) once it has scrolled
    /// out of the view, keeping items between slot 1 and the slot before the last. With redraw
    /// false only positions change; UpdateData needs this before it refreshes the data itself.
    /// </summary>
    private void _SetPosition(bool redraw = true) {
        mPanelPosition = mPanelTrans.localPosition;
        for (int i = 0; i < mListObjectList.Count; i++) {
            if (mListObjectList[i]) {
                if (currentMovement != UIScrollView.Movement.Horizontal) {
                    // 縦スクロール
                    if(mListObjectList[i].TransformCached.localPosition.y + mPanelPosition.y > cellHeight + 10.0f) {
                        if (mListObjectList[i].TransformCached.localPosition.y - cellHeight * mListObjectList.Count > -(mDataList.Count - 1) * cellHeight) {
                            mListObjectList[i].TransformCached.localPosition = new Vector3(
                                0.0f, mListObjectList[i].TransformCached.localPosition.y - cellHeight * mListObjectList.Count, 0.0f
                            );
                            if (redraw) _SetItemData(mListObjectList[i]);
                        }
                    } else if(
                         mListObjectList[i].TransformCached.localPosition.y <= -(cellHeight * (mDataList.Count - 1)) ||
                        (mListObjectList[i].TransformCached.localPosition.y + mPanelPosition.y < -cellHeight * (mListObjectList.Count - 2) &&
                         mListObjectList[i].TransformCached.localPosition.y + cellHeight * mListObjectList.Count <= -cellHeight)
                    ){
                        // The item moves up when it sits on or past the last slot, or when it is
                        // below the view and moving up still leaves it at slot 1 or later.
                        mListObjectList[i].TransformCached.localPosition = new Vector3(
                            0.0f, mListObjectList[i].TransformCached.localPosition.y + cellHeight * mListObjectList.Count, 0.0f
                        );
                        if (redraw) _SetItemData(mListObjectList[i]);
                    }
                } else {
                    // Horizontal mirror: x grows rightward while the panel's x goes negative, so
                    // the signs of the tests are flipped.
                    if (mListObjectList[i].TransformCached.localPosition.x + mPanelPosition.x < -(cellWidth + 10.0f)) {
                        if (mListObjectList[i].TransformCached.localPosition.x + cellWidth * mListObjectList.Count < (mDataList.Count - 1) * cellWidth) {
                            mListObjectList[i].TransformCached.localPosition = new Vector3(
                                mListObjectList[i].TransformCached.localPosition.x + cellWidth * mListObjectList.Count, 0.0f, 0.0f 
                            );
                            if (redraw) _SetItemData(mListObjectList[i]);
                        }
                    } else if (
                        mListObjectList[i].TransformCached.localPosition.x >= cellWidth * (mDataList.Count - 1) ||
                        (
                            mListObjectList[i].TransformCached.localPosition.x + mPanelPosition.x > cellWidth * (mListObjectList.Count - 2) &&
                            mListObjectList[i].TransformCached.localPosition.x - cellWidth * mListObjectList.Count >= cellWidth
                        )
                    ) {
                        // Mirror of the vertical upward move: back by one pool length when the
                        // item is on or past the last slot, or right of the view with room to stay
                        // at slot 1 or later.
                        mListObjectList[i].TransformCached.localPosition = new Vector3(
                            mListObjectList[i].TransformCached.localPosition.x - cellWidth * mListObjectList.Count, 0.0f, 0.0f 
                        );
                        if (redraw) _SetItemData(mListObjectList[i]);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Derives the data index from the item's position and, if this object may hold that slot,
    /// sends setIndex, SetData and setLoad. Only the first object may take index 0, and only the
    /// last object may take count - 1 (or the first object when there is one entry). Middle items
    /// need 1 to count - 2. Returns false for a disallowed slot or any exception, and true
    /// otherwise, including for an inactive item, which is left unchanged.
    /// </summary>
    private bool _SetItemData(ListObjectBase item, bool redraw = true) {
        int itemIndex = 0;
        int minIndex = mFirstListObject == item ? -1 : 0;
        int maxIndex = ((mLastListObject == item) || (mDataList.Count == 1 && mFirstListObject == item)) ? mDataList.Count : mDataList.Count - 1;
        if (mLastListObject != null && (mLastListObject == item)) {
            // E.g. with 10 entries the last object's open range becomes (8, 10), so only index 9
            // passes.
            minIndex = Mathf.Max(0, maxIndex - 2);
        }
        if (currentMovement != UIScrollView.Movement.Horizontal) {
            // 縦スクロール
            itemIndex = -(int)(item.TransformCached.localPosition.y / cellHeight);
        } else {
            itemIndex = (int)(item.TransformCached.localPosition.x / cellWidth);
        }
		try {
            if (item.gameObject.activeSelf) {
                if (itemIndex > minIndex && itemIndex < maxIndex) {
                    item.SendMessage("setIndex", itemIndex);
                    item.SendMessage("SetData", mDataList[itemIndex]);
                    _DrawListObject(item);
                    // With redraw, the last object also gets setLoad after each refresh;
                    // setAllItemImgLoad and UpdateData pass false to avoid that repeat.
                    if ((mLastListObject != null) && mLastListObject.gameObject.activeSelf && redraw) _DrawListObject(mLastListObject);
                    return true;
                } else {
                    return false;
               }
            }
            return true;
		} catch (Exception) {
			return false;
		}
    }

    private void _DrawListObject(ListObjectBase item) {
        if (item.gameObject.activeSelf) item.SendMessage("setLoad");
    }

    /** 
     * show list
     * @method _SetList
     */
    private void _SetList() {
        // Drawing itself happens over later frames in Update; the scroll view stays disabled until
        // the last item is placed.
        mStatus = Status.Start;
        mScrollView.enabled = false;
    }
    /// <summary>
    /// Runs once when drawing starts and needs listItem. With clipping on, a copy of endLineObject
    /// is added as a child, one clip height below this object's origin (vertical) or one clip width
    /// to its left (horizontal).
    /// </summary>
    private void _SetListSequence0() {
        if (listItem == null) {
            Log.e ("listItem is Null");
            return;
        }
        if (mPanel.clipping != UIDrawCall.Clipping.None) {
            // Clippingの設定がされていたら,
            if (currentMovement != UIScrollView.Movement.Horizontal) {
                // 縦スクロール
                if (endLineObject != null) {
                    GameObject wk = Instantiate(endLineObject);
                    Transform wkLineTrans = wk.transform;
                    wkLineTrans.parent = transform;
                    wkLineTrans.localScale = Vector3.one;
                    wkLineTrans.localPosition = Vector3.zero + new Vector3(0.0f, -mPanel.finalClipRegion.w, 0.0f);
                }
            } else {
                //　横スクロール
                if (endLineObject != null) {
                    GameObject wk = Instantiate(endLineObject);
                    Transform wkLineTrans = wk.transform;
                    wkLineTrans.parent = transform;
                    wkLineTrans.localScale = Vector3.one;
                    wkLineTrans.localPosition = Vector3.zero + new Vector3(-mPanel.finalClipRegion.z, 0.0f, 0.0f);
                }
            }
        }
    }
    private void _SetListSequence1() {
        // Restarts the step counter read by SetListSequence2 and Update.
        mSetListSequence_i = 0;
    }
    private int mSetListSequence_i;
    /// <summary>
    /// Places one object per call for step i, then advances i. Step 0 uses the first object at slot
    /// 0 and step mItemN - 1 the last object at the final data slot. Each step between reuses cache
    /// entry i or instantiates listItem, goes to slot i and joins the pool. Update calls this only
    /// while i &lt; mItemN.
    /// </summary>
    private void SetListSequence2() {
        ListObjectBase item = null;
        Transform itemTrans = null;
        if (mSetListSequence_i < mItemN) {
            if (mSetListSequence_i == 0 && mFirstListObject != null) {
                // 先頭からの数アイテムだったら
                item = mFirstListObject;
                itemTrans = item.TransformCached;
            } else if (mSetListSequence_i == mItemN - 1 && mLastListObject != null) {
                // 末尾からの数アイテムだったら
                item = mLastListObject;
                itemTrans = item.TransformCached;
            } else if (mSetListSequence_i < mCacheListObjectList.Count) {
                // 中のアイテムだったら
                item = mCacheListObjectList[mSetListSequence_i];
                itemTrans = item.TransformCached;
            }
            if (item == null) {
                // ここに来るのは、以下の２パターンです
                // ①前もリストを表示していて,今回リストのアイテム数が少なかった
                // ②初めてリストを表示するとき
                GameObject wk = Instantiate(listItem);
                item = wk.GetComponent<ListObjectBase>();
                itemTrans = item.TransformCached;
                itemTrans.parent = transform;
                itemTrans.localScale = Vector3.one;
            }
            item.Show();
        } else {
            item = mListObjectList[(mSetListSequence_i - (mItemN - 1)) % mListObjectList.Count];
            itemTrans = item.transform;
        }

        // 座標設定
        if (mSetListSequence_i == 0) {
            // 先頭からの数アイテム
            itemTrans.localPosition = Vector3.zero;
            mFirstListObject = item;
        } else if (mSetListSequence_i == mItemN - 1) {
            // 末尾の数アイテム
            if (currentMovement != UIScrollView.Movement.Horizontal) {
                // 縦スクロール
                itemTrans.localPosition = Vector3.zero + new Vector3(0.0f, -(mDataList.Count - 1) * cellHeight, 0.0f);
            } else {
                // 横スクロール
                itemTrans.localPosition = Vector3.zero + new Vector3((mDataList.Count - 1) * cellWidth, 0.0f, 0.0f);
            }
            mLastListObject = item;
        } else {
            // E.g. 100 entries and mItemN 12: first object at slot 0, pool in slots 1 to 10, last
            // object at slot 99; recycling in Idle fills the gap.
            if (currentMovement != UIScrollView.Movement.Horizontal) {
                // 縦スクロール
                itemTrans.localPosition = Vector3.zero + new Vector3(0.0f, -mSetListSequence_i * cellHeight, 0.0f);
            } else {
                //　横スクロール
                itemTrans.localPosition = Vector3.zero + new Vector3(mSetListSequence_i * cellWidth, 0.0f, 0.0f);
            }
            // 中のアイテムだったら
            if (mSetListSequence_i < mItemN - 1) {
               mListObjectList.Add(item);
            }
        }
        // The data refresh must follow positioning, since _SetItemData reads the index from the
        // new position.
        _SetItemData(item);
        mSetListSequence_i++;
    }

    /// <summary>
    /// State machine: Start sets up and moves to Drawing. Drawing places one item every
    /// mAddSlotTime seconds and then enables scrolling. End runs the pending end action once. Idle
    /// recycles items each frame for the current scroll position.
    /// </summary>
    private void Update() {
        if (mStatus == Status.Idle) {
            _SetIndex(currentIndex);
            mScrollView.UpdateScrollbars(false);
        } else if (mStatus == Status.Start) {
            _SetListSequence0();
            _SetListSequence1();
            mListDrawDelayTime = Time.time;
            mListDrawDelayTimer = 0.0f;
            mStatus = Status.Drawing;
        } else if (mStatus == Status.Drawing) {
            if (mListDrawDelayTime < Time.time) {
                mListDrawDelayTime = Time.time + mAddSlotTime;
                mListDrawDelayTimer = 0;
                if (mSetListSequence_i < mItemN) {
                    SetListSequence2();
                } else {
                    mScrollView.enabled = true;
                    mScrollView.UpdateScrollbars(false);
                    // With the panel still at the top this clamps to 0 and changes nothing; if the
                    // panel moved more than two cells, the pool is laid out again from there.
                    _SetIndex(currentIndex - 1);
                    mStatus = Status.End;
                    mScrollView.UpdateScrollbars(true);
                }
            }
        } else if (mStatus == Status.End) {
            if (mSetItemEndAction != null) {
                mSetItemEndAction();
                mSetItemEndAction = null;
            }
            mStatus = Status.Idle;
        }
    }
    /// <summary>
    /// Refreshes the data and sends setLoad for every object whose slot is allowed, with redraw
    /// false so the last object is not reloaded once per item.
    /// </summary>
    protected void setAllItemImgLoad() {
        if (mFirstListObject != null) {
            _SetItemData(mFirstListObject, false);
        }
        for (int i = 0; i < mListObjectList.Count; i++) {
            _SetItemData(mListObjectList[i], false);
        }
        if (mLastListObject != null) {
            _SetItemData(mLastListObject, false);
        }
    }
    /** 
     * リストを生成する関数
     * @method setData
     * @param  {List<ListDataBase>} list
     */
    public void setData(List<ListDataBase> list, int index = 0) {
        // First and last objects are reused across calls and created from listItem only when
        // missing; both stay hidden until SetListSequence2 shows them.
        if (mFirstListObject != null) {
            // キャッシュがあったらrenderreを切る
            mFirstListObject.Hide();
        } else {
            GameObject wk = Instantiate(listItem);
            mFirstListObject = wk.GetComponent<ListObjectBase>();
            mFirstListObject.TransformCached.parent = transform;
            mFirstListObject.TransformCached.localScale = Vector3.one;
            mFirstListObject.Hide();
        }
        if (mLastListObject != null) {
            // キャッシュがあったらrenderreを切る
            mLastListObject.Hide();
        } else {
            GameObject wk = Instantiate(listItem);
            mLastListObject = wk.GetComponent<ListObjectBase>();
            mLastListObject.TransformCached.parent = transform;
            mLastListObject.TransformCached.localScale = Vector3.one;
            mLastListObject.Hide();
        }
        // The whole pool goes back into the cache, hidden and without duplicates, so the next draw
        // can reuse it by position.
        for (int i = 0; i < mListObjectList.Count; i++) {
            if (!mCacheListObjectList.Contains(mListObjectList[i])) {
                mCacheListObjectList.Add(mListObjectList[i]);
            }
            mListObjectList[i].Hide();
        }
        mListObjectList.Clear();
        // A null list is treated as empty, which makes mItemN 0 and lets Drawing finish at once.
        mDataList = list ?? new List<ListDataBase>();
        mIndex = 0;
        // The scroll-axis coordinate is reset to 0 and the other axis is kept.
        if (currentMovement == UIScrollView.Movement.Horizontal) {
           // 横スクロール
           mPanelPosition = new Vector3(0.0f, mPanelTrans.localPosition.y, mPanelTrans.localPosition.z);
        } else {
           // 縦スクロール
            mPanelPosition = new Vector3(mPanelTrans.localPosition.x, 0.0f, mPanelTrans.localPosition.z);
        }
        // A nonzero index is applied only after drawing ends, through the End state.
        if (index != 0) {
            mSetItemEndAction = () => {
                SetSelectedIndex(index);
            }; 
        } else {
            mSetItemEndAction = null;    
        }
        mScrollView.enabled = true;
        // Stops any running spring so it cannot pull the panel away from the reset position.
        SpringPanel springPanel = mPanel.GetComponent<SpringPanel>();
        if (springPanel != null) {
            springPanel.enabled = false;
        }
        mScrollView.RestrictWithinBounds(true);
        mPanel.clipOffset = Vector2.zero;
        mPanelTrans.localPosition = mPanelPosition;
        mScrollView.UpdateScrollbars(false);
        if (currentMovement == UIScrollView.Movement.Horizontal) {
            // 横スクロール
            mShowItemN = Mathf.CeilToInt(mScrollWidth / cellWidth);
        } else {
            // 縦スクロール
            mShowItemN = Mathf.CeilToInt(mScrollHeight / cellHeight);
        }
        // E.g. a 600-unit view with 100-unit cells gives 6 visible, plus 2 spares on each side and
        // 2 for the first and last objects: 12. With 8 entries, mItemN is 8.
        int itemN = mShowItemN + mDumpItemN * 2 + 2;
        mItemN = Mathf.Min(itemN, mDataList.Count);
        mDataN = mDataList.Count;
        _SetList();
        return;
    }

    /// <summary>
    /// Updates the data.
    /// </summary>
    /// <param name="list">List.</param>
    /// <param name="index">デフォルトで指定したインデックスに戻る場合は引数にいれる</param>
    public virtual void UpdateData(List<ListDataBase> list, int index = -1) {

        if (mStatus != Status.Idle ||
            mItemN == 0 ||
            mFirstListObject == null ||
            mLastListObject == null ||
            list == null || list.Count == 0) {
            setData(list);
            return;
        }
        // The list grew and no index was given: if the view was within 0.3 of a cell of the old
        // end, follow the end by scrolling to the old last item. E.g. old count 20, cellHeight
        // 100, view 600: the old last item is at y -1900, so 1900 + 30 - 600 = 1330, and a panel y
        // of 1400 selects index 19.
        if (list != null && mDataN < list.Count && index == -1 && mLastListObject != null) {
            // 縦でも、横でもスクロールの残りが、リストアイテム１

            if (currentMovement == UIScrollView.Movement.Horizontal) {
                /// XYの値ですでにマイナスの値が入っているためXはマイナス考慮しない
               if (Mathf.Abs(mLastListObject.TransformCached.localPosition.x) + cellWidth * 0.3f - mScrollWidth < Mathf.Abs(mPanelTrans.localPosition.x)) {
                    // 何を入れ込んだ場合は現サイズより少量でもリストのサイズを超える場合は最終リストを表示(自動スクロールのみ)
                    index = mLastListObject.index;
               }
            } else {
                /// XYの値ですでにマイナスの値が入っているためYはマイナス考慮しない
                if (Mathf.Abs(mLastListObject.TransformCached.localPosition.y) + cellHeight * 0.3f - mScrollHeight < Mathf.Abs(mPanelTrans.localPosition.y)) {
                    // 何を入れ込んだ場合は現サイズより少量でもリストのサイズを超える場合は最終リストを表示(自動スクロールのみ)
                    index = mLastListObject.index;
                }
            }
        }
        mDataList = list;
        if (currentMovement == UIScrollView.Movement.Horizontal) {
            // 横スクロール
            mShowItemN = Mathf.CeilToInt(mScrollWidth / cellWidth);
        } else {
            // 縦スクロール
            mShowItemN = Mathf.CeilToInt(mScrollHeight / cellHeight);
        }
        int itemN = mShowItemN + mDumpItemN * 2 + 2;
        int tmpItemN = Mathf.Min(itemN, mDataList.Count);
        bool isLookLastIndex = false;

        List<ListObjectBase> DisableObjList = new List<ListObjectBase>();

        // フルルに行くとき
        if (mItemN < tmpItemN) {
            ListObjectBase wkListObject = null;
            Transform wkTrans;
            ListObjectBase prevObject = mFirstListObject;
            Vector3 listPosition = prevObject.transform.localPosition;
            int listObjectN = mListObjectList.Count;
            int cnt = 0;
            // Moves objects already in the pool to the front of the cache, so the loop below takes
            // cache entries past the pool count. List.Sort is not stable, so the order within each
            // group may change.
            mCacheListObjectList.Sort(
                delegate(ListObjectBase obj1, ListObjectBase obj2)
                {
                if ((mListObjectList.Contains(obj1) == mListObjectList.Contains(obj2))) {
                    return 0;
                } else if (mListObjectList.Contains(obj1)) return -1;
                else return 1;
                }
            );

            // Finds the pool item with the highest data index, starting from the first object, and
            // records its position; new items are appended one cell apart after it.
            for (int i = 0; i < listObjectN; i++) {
                if (prevObject == null || prevObject.index < mListObjectList[i].index) {
                    prevObject = mListObjectList[i];
                    listPosition = prevObject.transform.localPosition;
                }
            }
            // 表示枠が足りない場合はキャッシュ済みのオブジェクトを取得する or 新規で生成する
            for (int i = listObjectN; i < tmpItemN - 2; i++) {
                // Grows the pool to tmpItemN - 2 middle objects, e.g. from 3 to 10 when 5 entries
                // become 20 with 12 objects allowed.
                cnt += 1;
                if (i < mCacheListObjectList.Count) {
                    // 中のアイテムだったら
                    wkListObject = mCacheListObjectList[i];
                    wkTrans = wkListObject.TransformCached;
                } else {
                    // ここに来るのは、以下の２パターンです
                    // ①前もリストを表示していて,今回リストのアイテム数が少なかった
                    // ②初めてリストを表示するとき
                    GameObject wk = Instantiate(listItem);
                    wkListObject = wk.GetComponent<ListObjectBase>();
                    wkTrans = wkListObject.TransformCached;
                    wkTrans.parent = transform;
                    wkTrans.localScale = Vector3.one;
                }
                if (currentMovement == UIScrollView.Movement.Horizontal) {
                    wkTrans.localPosition = listPosition + new Vector3(cnt * cellWidth, 0.0f, 0.0f);
                } else {
                    wkTrans.localPosition = listPosition + new Vector3(0.0f, -cnt * cellHeight, 0.0f);
                }
                wkListObject.Show();
                if (!mListObjectList.Contains(wkListObject)) {
                    mListObjectList.Add(wkListObject);
                }
            }
        }
        mItemN = tmpItemN;
        mDataN = mDataList.Count;
        // Positions are wrapped first, without data, so the refresh below sees the final slots.
        _SetPosition(false);
        if (mFirstListObject != null) {
            mFirstListObject.Show();
            if (!_SetItemData(mFirstListObject, false)) {
                mFirstListObject.Hide();
            }
        }
        // Items whose slot fails are hidden and moved to the cache after this loop, not inside it,
        // which also avoids changing mListObjectList while it is enumerated.
        foreach (ListObjectBase item in mListObjectList) {
            item.Show();
            if (!_SetItemData(item, false)) {
                // listItem.setIndex時にHide()するとnullエラーになる
                DisableObjList.Add(item);
            }
        }
        // The last object moves to the new final slot before its data is refreshed.
        if (mLastListObject != null) {
            if (currentMovement == UIScrollView.Movement.Horizontal) {
                // 横スクロール
                mLastListObject.TransformCached.localPosition = new Vector3(
                    (mDataList.Count - 1) * cellWidth, 0.0f, 0.0f
                );
            } else {
                mLastListObject.TransformCached.localPosition = new Vector3(
                    0.0f, -(mDataList.Count - 1) * cellHeight, 0.0f
                );
            }
            mLastListObject.Show();
            if (!_SetItemData(mLastListObject, false)) {
                mLastListObject.Hide();
            }
        }
        foreach (ListObjectBase item in DisableObjList) {
            item.Hide();
            if (mListObjectList.Contains(item)) mListObjectList.Remove(item);
            if (!mCacheListObjectList.Contains(item))
                mCacheListObjectList.Add(item);
        }
        mScrollView.enabled = true;
        SpringPanel springPanel = mPanel.GetComponent<SpringPanel>();
        if (springPanel != null) {
             springPanel.enabled = false;
        }
        mScrollView.RestrictWithinBounds(true);
        // If the panel is more than one cell past the last item (the list shrank), the clip offset
        // and position are pulled back to one cell past it. isLookLastIndex is true when the last
        // item's slot lies within the view, e.g. last item at y -900, view 600, cell 100: panel y
        // above 400.
        if (mLastListObject != null) {
            if (currentMovement == UIScrollView.Movement.Horizontal) {
               isLookLastIndex  = Mathf.Abs(mLastListObject.TransformCached.localPosition.x) - (mScrollWidth - cellWidth) < Mathf.Abs(mPanelTrans.localPosition.x);
                if (Mathf.Abs(mLastListObject.TransformCached.localPosition.x) + cellWidth < Mathf.Abs(mPanelTrans.localPosition.x)) {
                    mPanel.clipOffset = new Vector2(Mathf.Abs(mLastListObject.TransformCached.localPosition.x) + cellWidth, 0f);
                    mPanelTrans.localPosition = new Vector3(-mPanel.clipOffset.x, mPanelTrans.localPosition.y, 0f);
                    mScrollView.UpdateScrollbars(false);
                }
            } else {
                isLookLastIndex = Mathf.Abs(mLastListObject.TransformCached.localPosition.y) - (mScrollHeight - cellHeight) < Mathf.Abs(mPanelTrans.localPosition.y);
                if (Mathf.Abs(mLastListObject.TransformCached.localPosition.y) + cellHeight < Mathf.Abs(mPanelTrans.localPosition.y)) {
                    mPanel.clipOffset = new Vector2(0f, -(Mathf.Abs(mLastListObject.TransformCached.localPosition.y) + cellHeight));
                    mPanelTrans.localPosition = new Vector3(mPanelTrans.localPosition.x, -mPanel.clipOffset.y, 0f);
                    mScrollView.UpdateScrollbars(false);
                }
            }
            // End action: an explicit index wins; otherwise, when the end was in view, scroll to
            // the last object, or to 0 if it is hidden.
            if (index != -1) {
                mSetItemEndAction = () => {
                    SetSelectedIndex(index);
                };
            } else if (isLookLastIndex) {
                mSetItemEndAction = () => {
                    if (mLastListObject != null && mLastListObject.gameObject.activeSelf) {
                        SetSelectedIndex(mLastListObject.index);
                        return;
                    }
                    SetSelectedIndex(0);
                };
            }
            else {
                mSetItemEndAction = null;    
            }
        }
        // Skips Drawing: the next Update runs the end action and returns to Idle.
        mStatus = Status.End;
    }
    public void GoScrollTop() {
        SetSelectedIndex(0);
    }
    /// <summary>
    /// Springs the panel so that slot index starts at the view edge (align 0) or is centred (align
    /// 1), within the scrollable range. E.g. cellHeight 100, view 600, 50 entries, index 10, align
    /// 1, no soft clip: 1000 - 250 = 750, within 0 to 4400, so the panel springs to y 750.
    /// Horizontal targets x -750. Content no larger than the view targets 0, and nothing happens
    /// with no data.
    /// </summary>
    public void SetSelectedIndex(int index, int align = 0, float strength = 13f) {
        if (mDataList.Count > 0) {
            index = Mathf.Clamp(index, 0, mDataN - 1);
            float itemSize = 0f;
            float panelSize = 0f;
            float panelPosition = 0f;
            float softSize = 0f;
            float reqFinalDest = 0f;
            float destOffset = 0.0f;

            if (currentMovement != UIScrollView.Movement.Horizontal) {
                // 縦スクロール
                itemSize = cellHeight;
                if (mPanel.clipping == UIDrawCall.Clipping.SoftClip) {
                    // Soft clip edges shift the centred target by half the softness; the
                    // horizontal value is negated.
                    softSize = mPanel.clipSoftness.y / 2.0f;
                }
                panelSize = mPanel.finalClipRegion.w;
                panelPosition = mPanelTrans.localPosition.y;
                reqFinalDest = mDataList.Count * cellHeight;
            } else {
                itemSize = cellWidth;
                if (mPanel.clipping == UIDrawCall.Clipping.SoftClip) {
                    softSize = -mPanel.clipSoftness.x / 2.0f;
                }
                panelSize = mPanel.finalClipRegion.z;
                panelPosition = -mPanelTrans.localPosition.x;
                reqFinalDest = mDataList.Count * cellWidth;
            }
            if (reqFinalDest > panelSize) {
                reqFinalDest -= panelSize;
                destOffset = Mathf.Clamp(index * itemSize - ((panelSize - itemSize) * 0.5f + softSize) * align, 0.0f, reqFinalDest);
            } else {
                destOffset = 0.0f;
            }
            if (currentMovement != UIScrollView.Movement.Horizontal) {
                // 縦スクロール
                SpringPanel.Begin(mPanel.gameObject, new Vector2(mPanelTrans.localPosition.x, destOffset), strength);
            } else {
                // 横スクロール
                SpringPanel.Begin(mPanel.gameObject, new Vector2(-destOffset, mPanelTrans.localPosition.y), strength);
            }
        }
    }
    /// <summary>
    /// Lays the pool out in slots 1 onward in list order, without touching data or the first and
    /// last objects.
    /// </summary>
    public void ResetPosition() {
        int wk = 1;
        for (int i = 0; i < mListObjectList.Count; i++) {
            if (currentMovement != UIScrollView.Movement.Horizontal) {
                // 縦スクロール
                mListObjectList[i].TransformCached.localPosition = new Vector3(
                    0.0f, -wk * cellHeight, 0.0f
                );
            } else {
                // 横スクロール
                mListObjectList[i].TransformCached.localPosition = new Vector3(
                    wk * cellWidth, 0.0f, 0.0f
                );
            }
            wk++;
        }
    }
}
