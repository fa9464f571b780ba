/*
 * Pools touch effect instances under one parent and plays one at a given point.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchEffectManager : UI_Singleton<TouchEffectManager> {
    public Transform m_touchEffectParent;
    public GameObject m_touchEffectItemObject;

    private List<TouchEffect> m_cells = new List<TouchEffect>();

    /// <summary>
    /// Reuses the first hidden effect; otherwise it instantiates one, parents it, resets its scale
    /// and pools it. Returns null when the prefab lacks TouchEffect, so Show does nothing.
    /// </summary>
    private TouchEffect getCacheTouchEffect()
    {
        for(int i = 0; i < m_cells.Count; i++)
        {
            if(m_cells[i].status == TouchEffect.Status.Hide)
            {
                return m_cells[i];
            }
        }
        GameObject obj = Instantiate(m_touchEffectItemObject);
        TouchEffect effect = obj.GetComponent<TouchEffect>();
        if(effect)
        {
            effect.cacheTransform.parent = m_touchEffectParent;
            effect.cacheTransform.localScale = Vector3.one;

            m_cells.Add(effect);
            return effect;
        }
        return null;
    }
    public void Show(Vector3 pt)
    {
        TouchEffect effect = getCacheTouchEffect();
        if(effect)
        {
            effect.Show(pt);
        }
    }
}
