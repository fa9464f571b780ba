/*
 * Puts the indicator's Spine effect above the popup's base draw order before the shared popup
 * setup runs.
 */
using System;
using UnityEngine;

public class CommonIndicatorPopup : PopupUI
{
    public Spine.Unity.SkeletonAnimation m_effectSpine;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
    {
        if (m_effectSpine)
        {
            MeshRenderer spineMesh = m_effectSpine.GetComponent<MeshRenderer>();

            if (spineMesh)
            {
                // One above the base order, and each popup already on the stack adds 10, so a
                // popup opened over others gets a higher order.
                spineMesh.sortingOrder = defaultDrawOrder + (popupStack.Count * 10) + 1;
            }
        }

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }
}
