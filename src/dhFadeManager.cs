/*
 * Fades a texture's alpha over time seconds and then runs a one-shot callback. FadeIn raises the
 * alpha from 0 to 1, and FadeOut lowers it from 1 to 0 and then deactivates the object.
 */
using UnityEngine;
using System.Collections;

public class dhFadeManager : MonoBehaviour {

	public UITexture m_texture;
	public float time = 1.2f;

	private System.Action m_callback;
	private GameObject m_gameObject;

	private float fromAlpha;
	private float toAlpha;

	private bool isFadeOut = false;

	private IEnumerator Fade()
	{
		m_texture.color = new Color(m_texture.color.r, m_texture.color.g, m_texture.color.b, fromAlpha);
		float currentTime = 0f;
		
		while(currentTime < time)
		{
			float alpha = Mathf.Lerp(fromAlpha, toAlpha, currentTime/time);
			m_texture.color = new Color(m_texture.color.r, m_texture.color.g, m_texture.color.b, alpha);
			currentTime += Time.deltaTime;
			
			yield return null;
		}
		m_texture.color = new Color(m_texture.color.r, m_texture.color.g, m_texture.color.b, toAlpha);
		
		onFinish();
	}

	public void FadeIn(System.Action callback)
	{
		if(!m_texture) return ;

		isFadeOut = false;
		m_callback = callback;
		fromAlpha = 0f;
		toAlpha = 1f;
		
		if(null == m_gameObject){
			m_gameObject = this.gameObject;
		}
		m_gameObject.SetActive(true);
		
		StopCoroutine("Fade");
		StartCoroutine("Fade");
	}

	public void FadeOut(System.Action callback)
	{
		if(!m_texture) return ;
		
		isFadeOut = true;
		m_callback = callback;
		fromAlpha = 1f;
		toAlpha = 0f;
		
		if(null == m_gameObject){
			m_gameObject = this.gameObject;
		}
		m_gameObject.SetActive(true);
		
		StopCoroutine("Fade");
		StartCoroutine("Fade");
	}
	
	public void onFinish(){
		if(isFadeOut) {
				this.gameObject.SetActive(false);
			}
		if(null != m_callback){
			// 나중에 부를 함수 ESResult같은거
			System.Action tmpCallback = m_callback;
			m_callback = null;
			tmpCallback();
		}
	}
}
