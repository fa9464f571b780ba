/*
 * Lays out a list of sibling UI objects in a row or column by writing their local positions. Each
 * AlignItem measures its own width and height from the renderer or collider its Type names.
 * AlignTools sums those sizes for the active items and places them one after another with a fixed
 * gap, anchored left, right or centered on the local origin. Every SetAlign overload funnels into
 * a coroutine that waits for the end of the frame before measuring. Enabling the component runs it
 * once with the default anchor and margin.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Size provider for one aligned object; AlignTools reads IsActive, Width, Height and
/// cachedTransform, and sets alignTools.
/// </summary>
public class AlignItem : MonoBehaviour
{
    /// <summary>
    /// Selects which component Width and Height read; a type with no case in a getter measures as 0
    /// before the FixedSize minimum is applied.
    /// </summary>
    public enum ItemType
    {
        Sprite = 0,
        Label,
        Collider,
        SpriteTable,
        Texture,
        Fixed,
        SpriteRenderer,

        totalCheckType,
    }

    /// <summary>
    /// Set by AlignTools on each layout pass for every listed item, active or not.
    /// </summary>
    public AlignTools alignTools;

    public ItemType Type;
    /// <summary>
    /// Acts as the size for Fixed items and as a lower bound for every other type, applied before
    /// scaling.
    /// </summary>
    public Vector2 FixedSize = Vector2.zero;

    Collider m_collider;
    Transform m_cachedTransform;

    /// <summary>
    /// Looks the collider up again whenever the cached reference is null or destroyed, since
    /// Unity's bool conversion treats a destroyed component as false.
    /// </summary>
    public Collider colliderCached
    {
        get
        {
            if (!m_collider)
            {
                m_collider = GetComponent<Collider>();
            }

            return m_collider;
        }
    }

    public Transform cachedTransform
    {
        get
        {
            if (m_cachedTransform == null)
            {
                m_cachedTransform = transform;
            }
            return m_cachedTransform;
        }
        set
        {
            m_cachedTransform = value;
        }
    }

    /// <summary>
    /// Reads activeSelf, so an item whose own flag is on counts as active even when a parent is
    /// inactive.
    /// </summary>
    public bool IsActive
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    /// <summary>
    /// Measured size times local X scale. Example: a Sprite item 80 wide with FixedSize.x 100 and
    /// scale 0.5 gives max(80, 100) * 0.5 = 50.
    /// </summary>
    public float Width
    {
        get
        {
            float width = 0;

            switch (Type)
            {
                case ItemType.Collider:
                    width = gameObject.GetComponent<BoxCollider2D>().size.x;
                    break;

                case ItemType.Label:
                    width = gameObject.GetComponent<UILabel>().printedSize.x;
                    break;

                case ItemType.Sprite:
                    width = gameObject.GetComponent<UISprite>().width;
                    break;

                case ItemType.SpriteTable:
                    width = gameObject.GetComponent<SpriteTable>().TotalWidth;
                    break;

                case ItemType.Texture:
                    width = gameObject.GetComponent<UITexture>().width;
                    break;

                case ItemType.Fixed:
                    width = FixedSize.x;
                    break;

                case ItemType.SpriteRenderer:
                    SpriteRenderer temp = gameObject.GetComponent<SpriteRenderer>();
                    if (temp && temp.sprite && temp.sprite.texture)
                    {
                        // Uses the texture pixel width divided by 100; stays 0 when the renderer,
                        // sprite or texture is absent.
                        width = (temp.sprite.texture.width / 100f);
                    }
                    break;
            }

            width = Mathf.Max(width, FixedSize.x);
            width *= transform.localScale.x;

            return width;
        }
    }

    /// <summary>
    /// Same pattern as Width on the Y axis: a per-type measurement, raised to FixedSize.y, then
    /// multiplied by local Y scale.
    /// </summary>
    public float Height
    {
        get
        {
            float height = 0;

            switch (Type)
            {
                case ItemType.Collider:
                    height = gameObject.GetComponent<BoxCollider2D>().size.y;
                    break;

                case ItemType.Label:
                    height = GetComponent<UILabel>().printedSize.y;
                    break;

                case ItemType.Sprite:
                    height = GetComponent<UISprite>().height;
                    break;

                case ItemType.Texture:
                    height = gameObject.GetComponent<UITexture>().height;
                    break;

                case ItemType.Fixed:
                    height = FixedSize.y;
                    break;

                case ItemType.SpriteRenderer:
                    SpriteRenderer temp = gameObject.GetComponent<SpriteRenderer>();
                    if (temp && temp.sprite && temp.sprite.texture)
                    {
                        height = (temp.sprite.texture.height / 100f);
                    }
                    break;

            }

            height = Mathf.Max(height, FixedSize.y);
            height *= transform.localScale.y;

            return height;
        }
    }
}

public class AlignTools : MonoBehaviour
{
    public enum Align
    {
        Left,
        Right,
        Center,
    }

    /// <summary>
    /// Anchor used by OnEnable and by the parameterless SetAlign.
    /// </summary>
    public Align defaultAlign;

    public List<AlignItem> AlignItems = new List<AlignItem>();

    /// <summary>
    /// Gap between neighbouring items, used as the interval by every overload that isn't given one.
    /// </summary>
    public float margin = 30.0f;
    /// <summary>
    /// Horizontal and vertical placement are independent; with both on, each item gets X from the
    /// row pass and Y from the column pass.
    /// </summary>
    public bool alignHorizontal = true;
    public bool alignVerticle = false;
    float m_leftPosition;
    float m_rightPosition;

    bool m_inited;
    /// <summary>
    /// Holds the interval of the most recent layout pass.
    /// </summary>
    float m_interval;

    #region Enable
    public void OnEnable()
    {
        SetAlign(defaultAlign, margin);
    }
    #endregion

    public void SetAlign()
    {
        SetAlign(defaultAlign, margin);
    }

    /// <summary>
    /// Rebuilt on every pass with the active items in list order; layout only ever moves these.
    /// </summary>
    List<AlignItem> m_activeAlignItems = new List<AlignItem>();

    public void SetAlign(Align type)
    {
        SetAlign(type, margin);
    }

    /// <summary>
    /// Waiting for the end of the frame lets the layout read sizes after this frame's updates, such
    /// as label text changes, have run. Inactive items are skipped entirely and reserve no space.
    /// </summary>
    IEnumerator LateSetAlign(Align type, float interval, bool isUniform = false)
    {
        yield return new WaitForEndOfFrame();

        int alignTotalCount = 0;
        float totalWidth = 0;
        float totalHeight = 0;
        float adjustPosXbyLeft = 0;
        float adjustPosXbyCenter = 0;
        float adjustPosXbyRight = 0;
        float adjustPosYByTop = 0;
        float adjustPosYByCenter = 0;
        float adjustPosYByRight = 0;

        m_interval = interval;

        m_activeAlignItems.Clear();

        // 정렬 기준 파악용 초기 셋팅 < 활성화 / 비활성화 >
        for (int i = 0; i < AlignItems.Count; i++)
        {
            if (AlignItems[i].IsActive)
            {
                m_activeAlignItems.Add(AlignItems[i]);

                // The totals are only needed by the Center case to find its starting offset.
                totalWidth += AlignItems[i].Width;
                totalHeight += AlignItems[i].Height;
            }

            AlignItems[i].alignTools = this;
        }
        alignTotalCount = m_activeAlignItems.Count;

        // 정렬할 개체가 없을 시 무시
        if (alignTotalCount == 0)
        {
            // Nothing to place; this also guards the first-item and last-item indexing below.
            yield break;
        }

        switch (type)
        {
            #region Left
            case Align.Left:

                if (alignHorizontal)
                {
                    // The first item's center sits half its width right of the origin, so its left
                    // edge is at 0. Each next center adds half of both widths plus the gap.
                    // Example: widths 40 and 60 with interval 30 give centers 20 and 20 + 50 + 30
                    // = 100.
                    adjustPosXbyLeft = (m_activeAlignItems[0].Width / 2);
                    m_activeAlignItems[0].cachedTransform.localPosition = new Vector3(adjustPosXbyLeft, m_activeAlignItems[0].cachedTransform.localPosition.y, m_activeAlignItems[0].cachedTransform.localPosition.z);

                    for (int i = 1; i < alignTotalCount; i++)
                    {
                        adjustPosXbyLeft += (m_activeAlignItems[i - 1].Width + m_activeAlignItems[i].Width) / 2 + interval;
                        m_activeAlignItems[i].cachedTransform.localPosition = new Vector3(adjustPosXbyLeft, m_activeAlignItems[i].cachedTransform.localPosition.y, m_activeAlignItems[i].cachedTransform.localPosition.z);
                    }
                }

                if (alignVerticle)
                {
                    // Same stacking along Y: the first item's bottom edge is at 0 and later items
                    // go upward.
                    adjustPosYByTop = (m_activeAlignItems[0].Height / 2);
                    m_activeAlignItems[0].cachedTransform.localPosition = new Vector3(m_activeAlignItems[0].cachedTransform.localPosition.x, adjustPosYByTop, m_activeAlignItems[0].cachedTransform.localPosition.z);

                    for (int i = 1; i < alignTotalCount; i++)
                    {
                        adjustPosYByTop += (m_activeAlignItems[i - 1].Height + m_activeAlignItems[i].Height) / 2 + interval;
                        m_activeAlignItems[i].cachedTransform.localPosition = new Vector3(m_activeAlignItems[i].cachedTransform.localPosition.x, adjustPosYByTop, m_activeAlignItems[i].cachedTransform.localPosition.z);
                    }
                }

                break;
            #endregion Left

            #region Center
            case Align.Center:

                if (alignHorizontal)
                {
                    // Starts at minus half the full span (all sizes plus n-1 gaps), then moves to
                    // the first center. Example: widths 40 and 60 with interval 30 give a span of
                    // 130 and a start of -65 + 20 = -45. The next center is -45 + 50 + 30 = 35, so
                    // the row runs from -65 to 65.
                    adjustPosXbyCenter = -((totalWidth + (interval * Mathf.Max(0, alignTotalCount - 1))) / 2);
                    adjustPosXbyCenter += (m_activeAlignItems[0].Width / 2);
                    m_activeAlignItems[0].cachedTransform.localPosition = new Vector3(adjustPosXbyCenter, m_activeAlignItems[0].cachedTransform.localPosition.y, m_activeAlignItems[0].cachedTransform.localPosition.z);

                    for (int i = 1; i < alignTotalCount; i++)
                    {
                        adjustPosXbyCenter += (m_activeAlignItems[i - 1].Width + m_activeAlignItems[i].Width) / 2 + interval;
                        m_activeAlignItems[i].cachedTransform.localPosition = new Vector3(adjustPosXbyCenter, m_activeAlignItems[i].cachedTransform.localPosition.y, m_activeAlignItems[i].cachedTransform.localPosition.z);
                    }
                }

                if (alignVerticle)
                {
                    // Same centering on Y, with the first item lowest and the column centered on
                    // 0.
                    adjustPosYByCenter = -((totalHeight + (interval * Mathf.Max(0, alignTotalCount - 1))) / 2);
                    adjustPosYByCenter += (m_activeAlignItems[0].Height / 2);
                    m_activeAlignItems[0].cachedTransform.localPosition = new Vector3(m_activeAlignItems[0].cachedTransform.localPosition.x, adjustPosYByCenter, m_activeAlignItems[0].cachedTransform.localPosition.z);

                    for (int i = 1; i < alignTotalCount; i++)
                    {
                        adjustPosYByCenter += (m_activeAlignItems[i - 1].Height + m_activeAlignItems[i].Height) / 2 + interval;
                        m_activeAlignItems[i].cachedTransform.localPosition = new Vector3(m_activeAlignItems[i].cachedTransform.localPosition.x, adjustPosYByCenter, m_activeAlignItems[i].cachedTransform.localPosition.z);
                    }
                }

                break;
            #endregion Center

            #region Right
            case Align.Right:

                if (alignHorizontal)
                {
                    // Anchors from the end of the list: the last item's right edge is at 0. The
                    // loop walks backwards, subtracting half of both widths plus the gap for each
                    // earlier item.
                    adjustPosXbyRight = -(m_activeAlignItems[m_activeAlignItems.Count - 1].Width / 2);
                    m_activeAlignItems[m_activeAlignItems.Count - 1].transform.localPosition = new Vector3(adjustPosXbyRight, m_activeAlignItems[m_activeAlignItems.Count - 1].cachedTransform.localPosition.y, m_activeAlignItems[m_activeAlignItems.Count - 1].cachedTransform.localPosition.z);

                    for (int i = m_activeAlignItems.Count - 2; i > -1; i--)
                    {
                        adjustPosXbyRight -= (m_activeAlignItems[i + 1].Width + m_activeAlignItems[i].Width) / 2 + interval;
                        m_activeAlignItems[i].cachedTransform.localPosition = new Vector3(adjustPosXbyRight, m_activeAlignItems[i].cachedTransform.localPosition.y, m_activeAlignItems[i].cachedTransform.localPosition.z);
                    }
                }

                if (alignVerticle)
                {
                    // The last item's top edge is at 0, and earlier items are placed further down.
                    adjustPosYByRight = -(m_activeAlignItems[m_activeAlignItems.Count - 1].Height / 2);
                    m_activeAlignItems[m_activeAlignItems.Count - 1].cachedTransform.localPosition = new Vector3(m_activeAlignItems[m_activeAlignItems.Count - 1].cachedTransform.localPosition.x, adjustPosYByRight, m_activeAlignItems[m_activeAlignItems.Count - 1].cachedTransform.localPosition.z);

                    for (int i = m_activeAlignItems.Count - 2; i > -1; i--)
                    {
                        adjustPosYByRight -= (m_activeAlignItems[i + 1].Height + m_activeAlignItems[i].Height) / 2 + interval;
                        m_activeAlignItems[i].cachedTransform.localPosition = new Vector3(m_activeAlignItems[i].cachedTransform.localPosition.x, adjustPosYByRight, m_activeAlignItems[i].cachedTransform.localPosition.z);
                    }
                }

                break;
                #endregion Right
        }
    }

    /// <summary>
    /// Entry point for all overloads; does nothing while the object is inactive in the hierarchy,
    /// so an inactive aligner lays out again only through OnEnable.
    /// </summary>
    public void SetAlign(Align type, float interval, bool isUniform = false)
    {
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(LateSetAlign(type, interval, isUniform));
        }
    }
}
