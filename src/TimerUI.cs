/*
 * Countdown label fed by one of three sources: a server-time end date, a polled delegate, or a
 * value that counts down by real time. Update refreshes the value each frame, formats it after
 * dividing by m_timeRate, reports it to ChangeTimerCallback and calls Finish at zero. Stop, pause
 * and resume only change the play flags.
 */
using UnityEngine;
using System;

public class TimerUI : MonoBehaviour {
	public delegate void FinishedCallback();
	public Action<float> ChangeTimerCallback;
	public delegate long	TimeDelegate();	 
	
	public enum TextType
	{
		HHMMSS,  // HH:MM:SS
		HHMM, // HH:MM
		MMSS, // MM:SS
		SS, // SS
	};
	
	public enum Type
	{
		EndDateTime,
		None
	};
	
	private Type type = Type.None;
	
	private TimeDelegate	m_timeFunc;
	private FinishedCallback m_finishedCallback;
	
	public UILabel m_timerLabel;

	private DateTime m_endDateTime;
	private float m_timeRate;
	
	// 실제 남은 출력될 시간은 이 시간을 timeRate로 나눈 것
	// 이렇게 할 경우 timeRate을 크게 하여도 10분 -> 10분 으로 카운트 되고
	// 따로 이전에 쓰는 값을 대입 할 필요가 없음
	private float m_time;

	private bool m_isFinish;
	private bool m_isPlay;
	private bool isPause = false;


	
	private TextType m_textType;
	public bool isPlay() {
		return m_isPlay;
	}
	public void setTextType(TextType type) {
		m_textType = type;
	}
	
	/// <summary>
	/// Delegate values are divided by the default rate of 1000: a return of 90000 shows 00:01:30 in
	/// HHMMSS.
	/// </summary>
	public void startTimer(TimeDelegate timeFunc,float timeRate = 1000){
		m_isPlay = true;
		m_timeFunc = timeFunc;
		m_timeRate = timeRate;
	}
	/// <summary>
	/// With the default rate of 1, time is in seconds and falls by real elapsed time, so 600 shows
	/// 00:10:00.
	/// </summary>
	public void startTimer(float time ,float timeRate = 1)
	{
		m_isPlay = true;
		m_time = time;
		m_timeRate = timeRate;
	}
	
	public void startTimer(DateTime endDt, float timeRate = 1)
    {
		m_endDateTime = endDt;
        m_isPlay = true;
        m_timeRate = timeRate;
        type = Type.EndDateTime;

    }
	
	/// <summary>
	/// Also marks the timer finished, so resumeTimer cannot restart it until Reset is called.
	/// </summary>
	public void stopTimer() {
		m_isPlay = false;
		isPause = false;
		m_isFinish = true;
	}
	
	public void pauseTimer() {
		m_isPlay = false;
		isPause = true;
	}
	
	public void resumeTimer() {
		if(isPause && !m_isFinish) {
			m_isPlay = true;
		}
		isPause = false;
	}
	
	public void Reset() {
		m_isPlay = false;
		m_isFinish = false;
		isPause = false;
	}
	
	void Update(){
		if(m_isPlay && !m_isFinish)
		{
            if (type == Type.EndDateTime)
            {
                // The remaining time comes from the server clock, truncated to whole seconds, so
                // 59.9 s left counts as 59.
                TimeSpan gap = m_endDateTime - EAWWW.instance.GetServerTime();
                int sec = (int)gap.TotalSeconds;

                m_time = sec;
            }
            else if (m_timeFunc != null)
            {
                m_time = m_timeFunc();
            }
            else
            {
                // 시간을 갱신한다
                m_time -= RealTime.deltaTime * m_timeRate;
            }
			
			// 시간 출력한다
			setTimeLabelContent(m_time);
			
			if(null != ChangeTimerCallback) {
				ChangeTimerCallback(m_time);
			}
			
			// Fires once the value reaches zero or below; Finish ignores any second call.
			if(0f >= m_time && false == m_isFinish)
			{
				// 타이머가 다 되었다면
				Finish();
			}
		}
	}
	
	public void setFinishedCallback(FinishedCallback callback)
	{
		m_finishedCallback = callback;
	}
	
	void Finish()
	{
		if(!m_isFinish) {
			m_isFinish = true;
			stopTimer();
			if(null != m_finishedCallback){
				m_finishedCallback();
			}
		}
	}
	
	/// <summary>
	/// Hours are not wrapped, so 90061 s shows 25:01:01 in HHMMSS. MMSS drops the hours, and SS
	/// leaves the label unchanged for negative values.
	/// </summary>
	public void setTimeLabelContent(float time)
	{ 
		time /= m_timeRate;
		
		if(null != m_timerLabel)
		{
			switch(m_textType)
			{
			case TextType.HHMMSS:	// HH:MM:SS
				m_timerLabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}",(int)Mathf.Floor(time / 3600f), (int)Mathf.Floor((time % 3600f) / 60f), (int)Mathf.Floor((time % 3600f) % 60f) );
			break;
			case TextType.HHMM:	// HH:MM
				m_timerLabel.text = string.Format("{0:D2} : {1:D2}", (int)Mathf.Floor(time / 3600f), (int)Mathf.Floor((time % 3600f) / 60f));
			break;
			case TextType.MMSS:	// MM:SS
				m_timerLabel.text = string.Format("{0:D2} : {1:D2}", (int)Mathf.Floor((time % 3600f) / 60f), (int)Mathf.Floor((time % 3600f) % 60f));
			break;
			case TextType.SS:	// SS
				if(0f <= time){
					m_timerLabel.text = string.Format("{0}", (int)Mathf.Floor((time % 3600f) % 60f));
				}
			break;
				
			}
		}
	}
	
}
