/*
 * Plays sounds from prefabs under Resources/Audios, each named after its Audio value. Init must
 * run first: it creates the dictionary and the AudioManager GameObject. Each prefab is
 * instantiated once under that GameObject and then reused. Finish callbacks are timed by
 * coroutines on GlobalBehaviour. The stop-all and pause-all methods also reach the audio sources
 * that ResourceManager holds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class AudioManager
{
	private static AudioManager s_pInstance = null;

	private Dictionary<string, GameObject> _audioList;
	private GameObject _audioManager;

	public static AudioManager Instance {
		get {
			if (s_pInstance == null) {
				s_pInstance = new AudioManager ();
			}
			return s_pInstance;
		}
	}

	public GameObject audioManager {
		get {
			return _audioManager;
		}
	}

	public void Init ()
	{
		_audioList = new Dictionary<string, GameObject> ();
		_audioManager = new GameObject ("AudioManager");
	}

	public void PlayAudio (Audio au, bool loop = false, Action callBack = null)
	{
		// The enum value's name is both the dictionary key and the Resources file name.
		string key = au.ToString ();

		GameObject instance;
		if (!_audioList.ContainsKey (key)) {
			string cachePath = "Audios/" + key;
			GameObject go = Resources.Load<GameObject> (cachePath);
			if (go == null) {
				Debug.LogError ("no audio resource");
				return;
			}
			instance = UnityEngine.Object.Instantiate (go, _audioManager.transform);
			_audioList.Add (key, instance);
		} else {
			// Another call for the same sound restarts the same instance instead of overlapping
			// it.
			instance = _audioList [key];
		}
		AudioSource source = instance.GetComponent<AudioSource> ();
		if (source != null) {
			source.loop = loop;
			source.Stop ();
			source.Play ();
			if (callBack != null) {
				// The callback fires after one clip length, even when loop is set.
				GlobalBehaviour.Instance.StartCoroutine (OnAudioPlayFinished (source.clip.length, callBack));
			}
		}
	}

	public void PlayAudio (AudioSource source, bool loop = false, Action callBack = null)
	{
		if (source != null) {
			source.loop = loop;
			source.Stop ();
			source.Play ();
			if (callBack != null) {
				GlobalBehaviour.Instance.StartCoroutine (OnAudioPlayFinished (source.clip.length, callBack));
			}
		}
	}

	IEnumerator OnAudioPlayFinished (float time, Action callback)
	{
		// WaitForSeconds runs on scaled time, so a changed Time.timeScale shifts when the callback
		// fires.
		yield return new WaitForSeconds (time);	
		callback ();	
	}

	public void PlayRandomAudio (Audio[] audioList, bool loop = false, Action callBack = null)
	{
		// The int overload of Random.Range excludes its maximum, so index stays between 0 and
		// Length - 1.
		int index = UnityEngine.Random.Range (0, audioList.Length);	
		Audio au = audioList [index];
		PlayAudio (au, loop, callBack);
	}

	public void PauseAudio (AudioSource source, bool pause)
	{
		if (source != null) {
			if (pause) {
				source.Pause ();
			} else {
				source.UnPause ();
			}
		}
	}

	public void StopAudio (AudioSource source)
	{
		if (source != null) {
			source.Stop ();
		}
	}

	public void StopAudio (Audio au)
	{
		string key = au.ToString ();
		if (_audioList.ContainsKey (key)) {
			_audioList [key].GetComponent<AudioSource> ().Stop ();	
		}

	}
	
	public void StopAllAudio ()
	{
		foreach (var item in _audioList) {
			if (item.Value != null) {
				item.Value.GetComponent<AudioSource> ().Stop ();	
			}	
		}
		List<ResourceData> resourceList = ResourceManager.Instance.resourceList;
		for (int i = 0; i < resourceList.Count; i++) {
			if (resourceList [i].type == ResourceType.Audio) {
				if (resourceList [i].audioSource != null) {
					resourceList [i].audioSource.Stop ();
				} 
			} 
		}

		var downLoadedContentList = ResourceManager.Instance.downLoadedContentDataList;
		foreach (var item in downLoadedContentList) {
			List<ResourceData> resList = item.Value;
			for (int i = 0; i < resList.Count; i++) {
				if (resList [i].type == ResourceType.Audio) {
					if (resList [i].audioSource != null) {
						resList [i].audioSource.Stop ();
					} 
				} 
			}
		} 

		// Stopping every coroutine on GlobalBehaviour cancels pending finish callbacks. It also
		// stops any other coroutine started there, such as asset loads in AssetManager.
		GlobalBehaviour.Instance.StopAllCoroutines ();
	}

	public void PauseAllAudio (bool value)
	{
		// Covers the same three sets of sources that StopAllAudio stops; finish-callback
		// coroutines keep counting during a pause.
		foreach (var item in _audioList) {
			if (item.Value != null) {
				if (value) {
					item.Value.GetComponent<AudioSource> ().Pause ();
				} else {
					item.Value.GetComponent<AudioSource> ().UnPause ();
				}
			}	
		}
		List<ResourceData> resourceList = ResourceManager.Instance.resourceList;
		for (int i = 0; i < resourceList.Count; i++) {
			if (resourceList [i].type == ResourceType.Audio) {
				if (resourceList [i].audioSource != null) {
					if (value) {
						resourceList [i].audioSource.Pause ();
					} else {
						resourceList [i].audioSource.UnPause ();
					}
				} 
			} 
		}

		var downLoadedContentList = ResourceManager.Instance.downLoadedContentDataList;
		foreach (var item in downLoadedContentList) {
			List<ResourceData> resList = item.Value;
			for (int i = 0; i < resList.Count; i++) {
				if (resList [i].type == ResourceType.Audio) {
					if (resList [i].audioSource != null) {
						if (value) {
							resList [i].audioSource.Pause ();
						} else {
							resList [i].audioSource.UnPause ();
						}
					} 
				} 
			}
		} 
	}
}
