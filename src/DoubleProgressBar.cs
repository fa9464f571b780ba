/*
 * Shows one value from 0 to 1 as two stacked gauges on a single progress bar, and swaps the
 * sprites once the value drops below half.
 */
using UnityEngine;

public class DoubleProgressBar : MonoBehaviour
{
	public UIProgressBar m_progressBar;
	public UISprite m_backSprite;
	public UISprite m_gaugeSprite;

	float m_preValue = 1.0f;

	string DEFAULT_BACK_SPRITE_FILENAME = "gauge_boss_red";
	string DEFAULT_GAUGE_SPRITE_FILENAME = "gauge_boss_blue";
	string DEFAULT_DOUBLE_BACK_SPRITE_FILENAME = "gauge_boss_back";

	public void Reset()
	{
		if(m_backSprite)
			m_backSprite.spriteName = DEFAULT_BACK_SPRITE_FILENAME;
		if(m_gaugeSprite)
			m_gaugeSprite.spriteName = DEFAULT_GAUGE_SPRITE_FILENAME;

		m_preValue = 1.0f;
		if(m_progressBar)
			m_progressBar.Set(m_preValue, true);
	}

	public void SetValue(float v)
	{
		// back 0.5 check
		if(0.5f <= m_preValue && 0.5f > v)
		{	
			if(m_backSprite)
				m_backSprite.spriteName = DEFAULT_DOUBLE_BACK_SPRITE_FILENAME;
			if(m_gaugeSprite)
				m_gaugeSprite.spriteName = DEFAULT_BACK_SPRITE_FILENAME;
		}
		m_preValue = v;

		// progress value
		if(0.5f <= v)
			v = v * 2.0f - 1.0f;
		else
			v *= 2.0f;

		if(m_progressBar)
			m_progressBar.Set(v, true);
	}
}
