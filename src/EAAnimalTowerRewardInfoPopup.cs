/*
 * Popup listing every tower's reward, with the last table entry at the top, scrolled so the
 * player's current tower is near view. SetPopupInfo schedules a loading indicator at the end, and
 * onLoadCurrentCell cancels it and hides it.
 */
using System.Collections.Generic;
using UnityEngine;

public class EAAnimalTowerRewardInfoPopup : PopupUI
{
    public EAAnimalTowerRewardInfoGrid m_grid;
    public UIPanel panel;

    const int CELL_HEIGHT = 77;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        if(m_grid)
        {
            m_grid.SetPopup(gameObject);
        }

        List<EARewardsData> list = new List<EARewardsData>(32);

        foreach (var data in EATowerTable.Datas)
        {
            list.Add(data.rewardsData);
        }

        list.Reverse();

        var ll = new List<ListDataBase>();
        for (int i = 0; i < list.Count; ++i)
            ll.Add(list[i]);

        m_grid.UpdateList(ll);

        int tower = Mathf.Min(EATowerTable.Datas.Count, EAUser.Instance.tower);

        if (panel)
        {
            // Scroll distance at 77 per cell: (count − tower) cells, or (count − 1) below tower 4,
            // minus 545, clamped at 0, plus 231 from tower 4 on. With 30 towers and tower 10,
            // 20×77 − 545 = 995, plus 231 gives 1226; with tower 2, 29×77 − 545 = 1688.
            int diff = Mathf.Max(0, (EATowerTable.Datas.Count - (tower < 4 ? 1 : tower)) * CELL_HEIGHT - 545);
            if (tower >= 4)
                diff += 154 + 77;

            // Clip offset and panel position shift by the same amount in opposite directions,
            // which scrolls the content while the clipped area stays in place.
            panel.clipOffset = new Vector2(0, -diff);
            panel.cachedTransform.localPosition = new Vector3(0, diff, 0);
        }

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);

		// Scheduled through Invoke instead of being called directly, so onLoadCurrentCell can
		// cancel it if the cell loads first.
		Invoke ("showIndicator", 0);
	}

	private void showIndicator() {
		CommonIndicatorManager.instance.Show ();
	}

	public void onLoadCurrentCell() {
		CancelInvoke ("showIndicator");
		CommonIndicatorManager.instance.Hide ();
	}
}
