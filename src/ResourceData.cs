/*
 * Describes one remote asset and carries its download state. ResourceManager reads url and type,
 * writes progress and the decoded sprite or audio, then calls DownloadedCallBack.
 */
using System;
using UnityEngine;

/// <summary>
/// 资源类型
/// </summary>
public enum ResourceType {
	Picture,
	Video,
	Audio,
	Word, //汉字图片
	Json
}

public enum ContentType {
	Main,
	Preview // 预览的资料，目前只有视听说的预览
}

public class ResourceData {
	public string url; // URL
	public int priority;
	public ResourceType type; // 类型
	public ContentType contentType; // 类型
	public float progress; // 进度
	/// <summary>
	/// Set only by DownloadedCallBack and never cleared, so downloaded stays true once reached.
	/// </summary>
	private bool m_Downloaded;
	public Action callBack; // 回调
	public int downloadErrorTimes;

	//resource
	public Sprite picture;
	public GameObject audioObject;

	public void InitAudio(AudioClip audio) {
		audioObject = new GameObject();
		audioObject.AddComponent<AudioSource>().clip = audio;
		audioObject.transform.parent = AudioManager.Instance.audioManager.transform;
	}

	public AudioSource audioSource {
		get {
			if (audioObject != null) {
				// Null until InitAudio has run, for example for picture resources or an audio
				// download that is still pending.
				return audioObject.GetComponent<AudioSource>();
			}
			return null;
		}
	}

	public bool downloaded {
		get {
			return m_Downloaded;
		}
	}

	public void DownloadedCallBack() {
		this.m_Downloaded = true;
		if (callBack != null) {
			callBack();
		}
	}
}
