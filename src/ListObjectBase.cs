/*
 * Base for one reusable list cell: the grid moves it, then calls setIndex, SetData and setLoad by
 * message, and Show and Hide toggle its active state.
 */
using UnityEngine;
public abstract class ListObjectBase : MonoBehaviour {
    private Transform m_transform;
    public Transform TransformCached {
        get {
            if (m_transform == null) {
                m_transform = transform;
            }
            return m_transform;
        }
    }
    public int index = 0;
	protected ListDataBase data;
    public void SetData(ListDataBase data) {
    	// データ渡すだけ
        this.data = data;
    }
    public virtual void setLoad() {
        return;
    }
    public virtual void Show() {
        gameObject.SetActive(true);
    }
    public virtual void Hide() {
        gameObject.SetActive(false);
    }
    public void setIndex (int index) {
        // The hook sees both the old and the new index, since index is overwritten only
        // afterwards.
        OnIndexChanged(this.index, index);
        this.index = index;
    }
    protected virtual void OnIndexChanged (int before, int next) {
        return;
    }
}
