/*
 * Plays one clip on its AudioSource and runs an end action once when playback stops. Non-looping
 * clips stop themselves through a coroutine; looping clips play until StopSound is called.
 */
using UnityEngine;
using System;
using System.Collections;

public class SoundObject : MonoBehaviour {

	public AudioSource audioSource;
	private Action m_endAction;
	public bool PlaySound(AudioClip audioClip, Action endAction, float volume = 1.0f, bool isLoop = false)
	{
		if (audioSource == null) 
		{
			return false;
		}

		m_endAction = endAction;

		audioSource.clip = audioClip;
		audioSource.volume = volume;
		audioSource.loop = isLoop;
		audioSource.Play ();

		if (isLoop == false) 
		{
			// Restarted by name so only one stop coroutine runs per object.
			StopCoroutine("AutoStopSound");
			StartCoroutine("AutoStopSound");
		}
		return true;
	}

	public bool PlaySound(string soundPath, Action endAction, float volume = 1.0f, bool isLoop = false)
	{
		return PlaySound(ResourcesManager.LoadAsset<AudioClip>(AssetManager.AssetBundleType.None, soundPath), endAction, volume, isLoop);
	}
	


	/// <summary>
	/// Waits out the remaining clip time, checking again while playback continues.
	/// </summary>
	private IEnumerator AutoStopSound()
	{
		while (audioSource.isPlaying) 
		{
			yield return new WaitForSeconds(audioSource.clip.length - audioSource.time);
		}

		StopSound ();
	}

	public void StopSound()
	{
		audioSource.Stop ();

		if (m_endAction != null) 
		{
			// Cleared after the call so a later stop does not run it again.
			m_endAction();
			m_endAction = null;
		}
	}
}
