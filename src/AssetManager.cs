/*
 * Loads assets out of Unity asset bundles on demand and caches them. A call to startLoadAssetAsync
 * runs a coroutine on GlobalBehaviour. The coroutine turns the path into a bundle name and picks a
 * variant of it from the manifest. It then loads the bundle, raises the reference counts of its
 * already loaded dependencies, loads the asset asynchronously and hands it to the callback. Loaded
 * bundles are reference-counted in one dictionary and released through UnLoadAssetBundle, while
 * assets are cached only through weak references. The main manifest is read once and reused by
 * every later step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;

public class AssetManager
{
	private static AssetManager s_pInstance = null;

	/// <summary>
	/// Created on the first access of Instance and then shared by every caller.
	/// </summary>
	public static AssetManager Instance {
		get {
			if (s_pInstance == null) {
				s_pInstance = new AssetManager ();
			}
			return s_pInstance;
		}
	}


	public const string rootPathInProject = "Assets/ABTest";
	private const string assetBundleAbsoluteRootPath = "";
	private const string kSimulateAssetBundles = "SimulateAssetBundles";
	
	/// <summary>
	/// Cached assets under the key built in GetAssetKey; each entry holds its asset only through a
	/// WeakReference, so the asset can still be collected and a cache hit counts only while the
	/// reference is alive.
	/// </summary>
	private Dictionary<string,AssetData>weakDicAsset = new Dictionary <string, AssetData> ();
	/// <summary>
	/// Loaded bundles by bundle name after variant remapping; each carries the reference count that
	/// loadBundleInternal raises and UnLoadAssetBundle lowers.
	/// </summary>
	private Dictionary<string,LoadedAssetBundle> dicAssetBundle = new Dictionary<string, LoadedAssetBundle> ();
	
	public delegate void AssetLoadDelegate (UnityEngine.Object data);

	
	
	public AssetManager ()
	{
	}
	
	/// <summary>
	/// Returns null when there is no entry or its weak reference has been collected; nothing is
	/// loaded here.
	/// </summary>
	UnityEngine.Object GetAsset (string assetName)
	{
		AssetData assetData = null;
		UnityEngine.Object asset = null;
		if ( (weakDicAsset.TryGetValue (assetName, out assetData))) {
			if (assetData.weakRef.IsAlive) {
				asset = assetData.weakRef.Target as UnityEngine.Object;
			}
		} 
		return asset;
	}

	/// <summary>
	/// Filled by RefreshUndependenceList with every bundle that some other bundle directly depends
	/// on.
	/// </summary>
	HashSet<string> dependencedBundles = new HashSet<string> ();
	HashSet<string> unloadingAllowedBundles = new HashSet<string> ();

	public void UnloadUnloadingAllowedBundles ()
	{
		var enumerator = unloadingAllowedBundles.GetEnumerator ();
		while (enumerator.MoveNext ()) {
			// Force is set, so each bundle in the set is dropped whatever its reference count,
			// while objects already loaded from it are kept.
			UnLoadAssetBundle (enumerator.Current, false, true);
		}		
	}

	/// <summary>
	/// Variant priority for RemapVariantName: a lower index wins, so with this default the
	/// empty-named variant beats small, which beats big.
	/// </summary>
	string[] m_ActiveVariants = new string[] {
		string.Empty,
		"small",
		"big"
	};

	public void SetActiveVariants (string[] variants)
	{
		m_ActiveVariants = variants;

	}

	public void UnLoadAssetBundle (string bundleName, bool unloadAllLoadedObjects = false, bool force = false)
	{
		LoadedAssetBundle assetBundle = getLoadedAssetBundle (bundleName);
		if (assetBundle != null) {

			// The count drops even when force is set; reaching zero or forcing clears the bundle
			// and nulls the local so the entry is removed below. A bundle that was never loaded
			// also reaches the removal, which does nothing for a missing key.
			if ((--assetBundle.referencedCount) == 0 || force) {
				assetBundle.Clear (unloadAllLoadedObjects);	
				assetBundle = null;	
			}
		}
		
		if (assetBundle == null) {
			dicAssetBundle.Remove (bundleName);
		}
		
	}
	
	/// <summary>
	/// A bare asset name is prefixed with the bundle name, e.g. bundle ui/menu and asset
	/// menu.prefab give ui/menu/menu.prefab; a name containing a slash is used unchanged.
	/// </summary>
	private string GetAssetKey (string bundleName, string assetName)
	{
		string key = string.Empty;
		int index = assetName.LastIndexOf ('/');	
		if (index == -1) {
			key = bundleName + "/" + assetName;
		} else {
			key = assetName;	
		}
		return key;	
	}
	
	public void startLoadAssetAsync<T> (string relativePath, AssetLoadDelegate func) where T : UnityEngine.Object
	{
		GlobalBehaviour.Instance.StartCoroutine (LoadingAssetAsync<T> (relativePath, func));
	}
	
	
	IEnumerator LoadingAssetAsync<T> (string relativePath, AssetLoadDelegate func) where T : UnityEngine.Object
	{
		// For ui/menu.prefab the bundle name becomes ui/menu, then possibly a variant such as
		// ui/menu.small; the asset name becomes menu.prefab and the key ui/menu.small/menu.prefab.
		string ext = System.IO.Path.GetExtension (relativePath);
		string bundleName = Path.ChangeExtension (relativePath, null);
		bundleName = RemapVariantName (bundleName);
		string assetName = GetAssetFileNameByAssetPath (relativePath);
		string key = GetAssetKey (bundleName, assetName);
		
		T tmpAsset = default(T);
		//如果缓存里有这个asset就直接返回
		
		if (weakDicAsset.ContainsKey (key)) {
			AssetData assetData = weakDicAsset [key];
			if (assetData.weakRef.IsAlive) {
				tmpAsset = assetData.weakRef.Target as T;
				// A cache hit calls back at once and leaves bundle reference counts untouched; the
				// cast yields null if the cached object is not a T.
				assetData.Recycle ();
				if (func != null)
					func (tmpAsset);
				yield break;	
			}
		}
		//加载assetbundle
		LoadedAssetBundle loadedBundle = loadBundleInternal (bundleName);
		//没有manifest时加载失败,回调null
		if (loadedBundle == null) {
			if (func != null)
				func (null);
			yield break;
		}
		UnityEngine.AssetBundle assetBundle = loadedBundle.m_AssetBundle;
		
		
		//异步加载asset
		UnityEngine.AssetBundleRequest request = assetBundle.LoadAssetAsync (assetName);
		
		// The coroutine resumes once the asynchronous load ends; the result is cached and passed
		// on even when request.asset is null.
		yield return request;
		
		
		addAssetDataToDic (key, assetName, bundleName, request.asset);
		//通过回调返回这个asset
		if (func != null)
			func (request.asset);

	}	
	
	/// <summary>
	/// Only dependencies that are already loaded get their counts raised; a missing one is logged
	/// but not loaded, so it must have been loaded earlier. The bundle itself is reused with its
	/// count raised, or else loaded synchronously from the streaming-assets path and stored.
	/// </summary>
	LoadedAssetBundle loadBundleInternal (string bundleName)
	{
		string url = GetAssetBundleFullPath (bundleName);
        AssetBundleManifest manifest = GetMainManifest();
        if (manifest == null) {
            return null;
        }

		string[] depAb = manifest.GetAllDependencies (bundleName);

		foreach (var ab in depAb) {
			LoadedAssetBundle depLoadedBundle = getLoadedAssetBundle (ab);
			if (depLoadedBundle == null) {
                    Debug.LogWarning ("No depend bundle [" + ab + "]");
			} else {
				depLoadedBundle.referencedCount++;
			}
		}
		      
		//再加载自己
		LoadedAssetBundle loadedBundle = getLoadedAssetBundle (bundleName);
		if (loadedBundle != null) {
			loadedBundle.referencedCount++;
		} else {
			dicAssetBundle [bundleName] = loadedBundle = new LoadedAssetBundle (LoadFromFile (url));
		}

		return loadedBundle;
	}


	private AssetData addAssetDataToDic (string key, string assetName, string bundleName, UnityEngine.Object asset, Action func = null)
	{
		AssetData asd = new AssetData (); 
		asd.assetName = assetName;
		asd.weakRef = new System.WeakReference (asset);
		asd.assetBundleName = bundleName;
		asd.callBack = func;
		
		// Overwrites any entry for the key, so loading the same asset again replaces the earlier
		// weak reference.
		weakDicAsset [key] = asd;
		return asd;
	}
	
	private LoadedAssetBundle getLoadedAssetBundle (string bundleName)
	{
		if (dicAssetBundle.ContainsKey (bundleName)) {
			return dicAssetBundle [bundleName];
		}
		return null;
	}	
	
	/// <summary>
	/// Names are split on the dot: the part before the first dot must match and the part after it
	/// is the variant. With variants empty, small and big and manifest entries ui/menu.big and
	/// ui/menu.small, the two score 2 and 1, so ui/menu maps to ui/menu.small. With no match the
	/// input is returned unchanged.
	/// </summary>
	protected string RemapVariantName (string assetBundleName)
	{
		if (this.GetMainManifest () == null) {
			return assetBundleName;
		}

		string[] bundlesWithVariant = this.GetMainManifest ().GetAllAssetBundlesWithVariant ();
		
		string[] split = assetBundleName.Split ('.');
		
		int bestFit = int.MaxValue;
		int bestFitIndex = -1;
		// Loop all the assetBundles with variant to find the best fit variant assetBundle.
		for (int i = 0; i < bundlesWithVariant.Length; i++) {
			string[] curSplit = bundlesWithVariant [i].Split ('.');
			if (curSplit [0] != split [0])
				continue;
		
			int found = Array.IndexOf (m_ActiveVariants, curSplit [1]);
			// A variant missing from the active list scores just below int.MaxValue, so it still
			// beats the starting bestFit and wins only when no listed variant matches; the warning
			// below flags that case.
			if (found == -1)
				found = 2147483646;
			
			if (found < bestFit) {
				bestFit = found;
				bestFitIndex = i;
			}
		}
		
		if (bestFit == 2147483646) {
			Debug.LogWarning ("Ambigious asset bundle variant chosen because there was no matching active variant: " + bundlesWithVariant [bestFitIndex]);
		}
		
		if (bestFitIndex != -1)
			return bundlesWithVariant [bestFitIndex];
		else
			return assetBundleName;
	}

	public void RefreshUndependenceList ()
	{
		AssetBundleManifest mainManifest = GetMainManifest ();
		// The set is rebuilt from scratch; with no manifest it stays empty.
		dependencedBundles.Clear ();
		if (mainManifest == null) {
			return;
		}
		string[] allAbNames = mainManifest.GetAllAssetBundles ();
		for (int i = 0; i < allAbNames.Length; i++) {
			string[] dependencies = mainManifest.GetDirectDependencies (allAbNames [i]);
			for (int j = 0; j < dependencies.Length; j++) {
				dependencedBundles.Add (dependencies [j]);
			}
		}
		Debug.LogWarning ("IT'S ALLOWED TO DELETE. Count " + allAbNames.Length + " " + dependencedBundles.Count);
	}

	public string GetAssetBundleRootPath ()
	{
        return Application.streamingAssetsPath + "/";
	}
    
	public string GetAssetBundleFullPath (string assetBundleName)
	{
		return GetAssetBundleRootPath () + assetBundleName;
	}
	
	public string GetAssetFileNameByAssetPath (string assetPath)
	{
		int index = assetPath.LastIndexOf ('/');
		if (index != -1) {
			return assetPath.Remove (0, index + 1);
		}
		return assetPath;
	}

	public string GetBundleNameByAssetPath (string assetPath)
	{
		string bundleName = string.Empty;
		
		return bundleName;
	}
	
	private AssetBundleManifest manifest;

	public AssetBundleManifest GetMainManifest ()
	{
		// Reads the manifest from the MainAssetBundle file and caches it; the bundle is unloaded
		// with false so the manifest object survives. If loading throws, the error is logged, null
		// is returned and the next call tries again.
		if (manifest == null) {
			string bundleName = GetAssetBundleFullPath ("MainAssetBundle");
			try {
				AssetBundle abObj = LoadFromFile (bundleName);
				manifest = abObj.LoadAsset<AssetBundleManifest> ("AssetBundleManifest");
				abObj.Unload (false);
			} catch (Exception e) {
				Debug.LogException (e);
			}
			
		}
		
		return manifest;
	}
		
	public AssetBundle LoadFromFile (string abUrl)
	{
		// Paths starting with jar, as the streaming-assets path does inside an Android package,
		// are read through a Java helper using the path relative to the streaming root, and the
		// bytes are loaded from memory; a null Java result gives null. Other paths load straight
		// from disk.
		if (abUrl.StartsWith ("jar")) {
			
			using (AndroidJavaClass zf = new AndroidJavaClass ("com.ubisoft.jdc_androidtools.androidtools")) {
				using (AndroidJavaObject rs = zf.CallStatic<AndroidJavaObject> ("loadAssetsFile", abUrl.Replace (Application.streamingAssetsPath + "/", string.Empty))) {
					if (rs.GetRawObject ().ToInt32 () != 0) {
						byte[] vs = AndroidJNIHelper.ConvertFromJNIArray<byte[]> (rs.GetRawObject ());
						return AssetBundle.LoadFromMemory (vs);
					}
				}	
			}
		return null;
		} else { 
			return AssetBundle.LoadFromFile (abUrl);
		}
	}
}
