/*
 * Tracks a daily attendance reward by keeping the date of the last claim and a running count in
 * PlayerPrefs. A reward is granted at most once per calendar day of the server clock.
 */
using UnityEngine;
using System;
using System.Globalization;

public class AttendanceManager : Nullable {

	public static string SAVE_ATTENDANCE_DATE_KEY = "SaveAttendanceDateKey";
	public static string SAVE_ATTENDANCE_COUNT_KEY = "SaveAttendanceCountKey";

	public static int DEFAULT_DAY = 30;

	DateTime 				m_lastAttendanceDate 	= DateTime.MinValue;
	public DateTime LastAttendanceDate 				{ get { return m_lastAttendanceDate ; } }

	int 					m_attendanceCount 		= 0;
	public int AttendanceCount 						{ get { return m_attendanceCount; } }

	#region Instance
	private static AttendanceManager _instance;
	public static AttendanceManager Instance
	{
		// Created on first use and filled from PlayerPrefs immediately.
		get { 
			if (_instance == null) {
				_instance = new AttendanceManager ();
                _instance.LoadData();
			}
			return _instance; 
		}
	}
    public bool isLoadData = false;
    #endregion

    /// <summary>
    /// When server time is unavailable, this reports the day as done, which blocks onRewardToDay.
    /// Otherwise it compares the year, month and day of the last claim with server time.
    /// </summary>
    public bool isCompleteDay(){
		DateTime serverTime = EAWWW.instance.GetServerTime();
		if(serverTime == DateTime.MinValue)
		{
			return true;
		}

		LoadData ();

		if (m_lastAttendanceDate != DateTime.MinValue) {
			return
				(m_lastAttendanceDate.Year == serverTime.Year) &&
				(m_lastAttendanceDate.Month == serverTime.Month) &&
				(m_lastAttendanceDate.Day == serverTime.Day);
		} else {
			return false;
		}
	}
	public void LoadData(){
        // Reads PlayerPrefs only once per instance; later calls keep the in-memory values.
        if(!isLoadData)
        {
            isLoadData = true;
            if (0 < PlayerPrefs.GetString(SAVE_ATTENDANCE_DATE_KEY).Length)
                m_lastAttendanceDate = Util.ParseSavedTime(PlayerPrefs.GetString(SAVE_ATTENDANCE_DATE_KEY));
            else
                m_lastAttendanceDate = DateTime.MinValue;

            m_attendanceCount = PlayerPrefs.GetInt(SAVE_ATTENDANCE_COUNT_KEY, 0);
        }
	}
	public void SaveData(){

		PlayerPrefs.SetString(SAVE_ATTENDANCE_DATE_KEY, m_lastAttendanceDate.ToString(CultureInfo.InvariantCulture));

		// The count wraps at DEFAULT_DAY both in memory and in storage: 29 claims plus one gives
		// 30, which is stored as 0.
		m_attendanceCount = (m_attendanceCount % DEFAULT_DAY);
		PlayerPrefs.SetInt(SAVE_ATTENDANCE_COUNT_KEY, m_attendanceCount);
	}
	public bool onRewardToDay(){
		DateTime serverTime = EAWWW.instance.GetServerTime();
		if (isCompleteDay() == false && serverTime != DateTime.MinValue) {
			m_attendanceCount++;

			m_lastAttendanceDate = serverTime;
			SaveData ();
            return true;
        }
        return false;
	}
}
