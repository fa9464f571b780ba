/*
 * Fills a row of attendance cells from the manager's stored count, marking earlier days and
 * picking the cell for the current day. When the popup data has isComplete false, that cell plays
 * a sound and reward animation half a second after setup.
 */
using System;
using UnityEngine;

public class AttendancePopupData : PopupData
{
    public bool isComplete = true;
    public AttendancePopupData(bool isComplete)
    {
        this.isComplete = isComplete;
    }
}

public class AttendancePopup : PopupUI
{
    public AttendanceCell[] m_cells;
    private AttendanceCell m_selectCell;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
    {
        AttendancePopupData attendanceData = popupData as AttendancePopupData;

        // Cells draw four above the base order, plus 10 for each popup already on the stack.
        int defaultOrder = defaultDrawOrder + (popupStack.Count * 10) + 4;
        // nowDay is a zero-based cell index. Example: count 3 gives 2; with isComplete true it
        // becomes 3, so cells 0–2 are marked and cell 3 is selected; otherwise cells 0–1 are
        // marked and cell 2 animates.
        int nowDay = (AttendanceManager.Instance.AttendanceCount == 0 && AttendanceManager.Instance.LastAttendanceDate != DateTime.MinValue ? AttendanceManager.DEFAULT_DAY : AttendanceManager.Instance.AttendanceCount) - 1; // day 30 is stored as 0

        if (attendanceData != null)
        {
            if (attendanceData.isComplete)
            {
                nowDay += 1;
            }
            else
            {
                // Invoke finds the method by name, so renaming rewardAnimation means changing this
                // string too.
                Invoke("rewardAnimation", 0.5f);
            }
        }

        // A count of 0 with no recorded date, and isComplete not true, leaves -1 here; DEFAULT_DAY
        // replaces it.
        if(0 > nowDay)
        {
            nowDay = AttendanceManager.DEFAULT_DAY;
        }

        for (int i = 0; i < m_cells.Length; i++)
        {
            m_cells[i].Show(AttendanceTable.GetData(i + 1), nowDay > i, defaultOrder);

            // If nowDay is not below the cell count, no cell is selected and rewardAnimation only
            // plays its sound.
            if (nowDay == i)
            {
                m_selectCell = m_cells[i];
            }
        }

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    private void rewardAnimation()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "card_get", false);

        if (m_selectCell)
        m_selectCell.ShowRewardAnimation();
    }

    public void onClickConfrim()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
        HideUI();
    }
}
