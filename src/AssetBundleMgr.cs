/*
 * Loads views, textures and sounds by path. The game ships without asset bundles
 * (AppDef.USE_ASSET_BUNDLE is false), so every load goes to Resources.
 */
using UnityEngine;

public class AssetBundleMgr : SingletonMono<AssetBundleMgr>
{
	public Object Load(string path, System.Type type)
	{
		return Resources.Load(path, type);
	}
}
