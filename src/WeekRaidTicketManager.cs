/*
 * Keeps the count of week raid tickets, stored in PlayerPrefs together with the date of last use,
 * and refills it daily against the server clock. On any server day other than the day of last use,
 * the count reads as at least DEFAULT_WEEK_RAID_TICKET, and bonus tickets above that are kept.
 * Call loadWeekRaidTicket before reading, and every change is saved at once.
 */
using UnityEngine;
using System;
using System.Globalization;

public class WeekRaidTicketManager : Nullable {

	public static int DEFAULT_WEEK_RAID_TICKET = 3;
	public static string SAVE_WEEK_RAID_TICKET_KEY = "SaveWeekRaidTicketKey";
	public static string SAVE_WEEK_RAID_TICKET_DATE_KEY = "SaveWeekRaidTicketDateKey";
	private static WeekRaidTicketManager _instance;

	private int m_weekRaidTicket;

	private DateTime m_lastUseWeekRaidTicketDate = DateTime.MinValue;

	public static WeekRaidTicketManager Instance {
		get {
            if (_instance == null)
            {
                _instance = new WeekRaidTicketManager();
            }
            return _instance;
		}
	}

	public int WeekRaidTicket {
		get {
			DateTime n = EAWWW.instance.GetServerTime();
			// Only the calendar date counts. Last used yesterday with 1 ticket left reads as 3,
			// with 5 left it reads as 5, and with 1 left today it reads as 1.
			if(n.Year == m_lastUseWeekRaidTicketDate.Year && n.Month == m_lastUseWeekRaidTicketDate.Month && n.Day == m_lastUseWeekRaidTicketDate.Day) {
				return m_weekRaidTicket;
			}
			else {
				return m_weekRaidTicket > DEFAULT_WEEK_RAID_TICKET ? m_weekRaidTicket : DEFAULT_WEEK_RAID_TICKET;
			}
		}
	}

	public void loadWeekRaidTicket() {
		string s = PlayerPrefs.GetString(SAVE_WEEK_RAID_TICKET_DATE_KEY);
		// With no saved date, no count is read either, and the in-memory count (0 on first load)
		// is raised to the default.
		if(0 < s.Length) {
			m_lastUseWeekRaidTicketDate = Util.ParseSavedTime(s);
			DateTime n = EAWWW.instance.GetServerTime();
			m_weekRaidTicket = PlayerPrefs.GetInt(SAVE_WEEK_RAID_TICKET_KEY, DEFAULT_WEEK_RAID_TICKET);
			if(n.Year == m_lastUseWeekRaidTicketDate.Year && n.Month == m_lastUseWeekRaidTicketDate.Month && n.Day == m_lastUseWeekRaidTicketDate.Day) {
				m_weekRaidTicket = PlayerPrefs.GetInt(SAVE_WEEK_RAID_TICKET_KEY, DEFAULT_WEEK_RAID_TICKET);
			}
			else {
				m_weekRaidTicket = m_weekRaidTicket > DEFAULT_WEEK_RAID_TICKET ? m_weekRaidTicket : DEFAULT_WEEK_RAID_TICKET;
			}
		}
		else {
			m_weekRaidTicket = m_weekRaidTicket > DEFAULT_WEEK_RAID_TICKET ? m_weekRaidTicket : DEFAULT_WEEK_RAID_TICKET;
		}
	}

	public void saveWeekRaidTicket() {
		PlayerPrefs.SetInt(SAVE_WEEK_RAID_TICKET_KEY, m_weekRaidTicket);
		// The invariant culture keeps the saved date format independent of the device locale.
		PlayerPrefs.SetString(SAVE_WEEK_RAID_TICKET_DATE_KEY, m_lastUseWeekRaidTicketDate.ToString(CultureInfo.InvariantCulture));
	}

	public void AddWeekRaidTicket(int v) {
		// Adds to the stored count, not the refilled one: 1 left from yesterday plus 2 gives 3,
		// which still reads as 3.
		m_weekRaidTicket += v;
		saveWeekRaidTicket();
	}

	public bool useWeekRaidTicket(Action lackTicketCallback) {
		DateTime n = EAWWW.instance.GetServerTime();
		// MinValue means no server time is available, so the ticket is refused with an error popup
		// instead of using the device clock.
		if(n == DateTime.MinValue) {
            CommonAlertPopupData data = new CommonAlertPopupData("Server Error");
			PopupUI.ShowPopup(PopupType.CommonAlertPopup, data, null, null);
			return false;
		}
		else {
			if(0 < WeekRaidTicket) {
				// Starts from the refilled count, so the first use on a new day with 1 stored
				// leaves 2, and the stamp makes that day's reads use the stored count.
				m_weekRaidTicket = WeekRaidTicket - 1;
				m_lastUseWeekRaidTicketDate = EAWWW.instance.GetServerTime();
			    saveWeekRaidTicket();
				return true;
			}
			else {
				if(lackTicketCallback != null) {
					lackTicketCallback();
				}
				return false;
			}
		}
	}
}
