/*
 * Two cache records: AssetData holds an asset weakly plus a callback that Recycle runs on reuse,
 * and LoadedAssetBundle holds a bundle whose reference count starts at one.
 */
using System;
using UnityEngine;

/// <summary>
/// 已加载asset的弱引用缓存项
/// </summary>
public class AssetData
{
	public string assetName;
	public string assetBundleName;
	public WeakReference weakRef;
	public Action callBack;

	/// <summary>
	/// 缓存的asset被再次取用时调用
	/// </summary>
	public void Recycle ()
	{
		if (callBack != null) {
			callBack ();
		}
	}
}

/// <summary>
/// 已加载的assetbundle及其引用计数
/// </summary>
public class LoadedAssetBundle
{
	public AssetBundle m_AssetBundle;
	public int referencedCount;

	public LoadedAssetBundle (AssetBundle assetBundle)
	{
		m_AssetBundle = assetBundle;
		referencedCount = 1;
	}

	public void Clear (bool unloadAllLoadedObjects)
	{
		m_AssetBundle.Unload (unloadAllLoadedObjects);
	}
}
