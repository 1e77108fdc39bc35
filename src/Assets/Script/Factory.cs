/*
 * Builds persistent controller objects and instantiates prefabs and sprites from Resources,
 * caching each loaded asset by its Resources path in static dictionaries so later requests skip
 * Resources.Load. Each Make...DontDestroy method creates a new named GameObject marked to survive
 * scene loads and attaches one controller component; IapControl's Inst property calls one of them
 * once and keeps the result. MakePrefab goes through CreatePrefab and then reparents the copy
 * while keeping the prefab's own local position and scale. Prefabs and sprites come back as fresh
 * instances, never as the cached asset itself.
 */
using System.Collections.Generic;
using System.Text;

using UnityEngine;

public class Factory : MonoBehaviour
{
	/// <summary>
	/// Keyed by the full Resources path, such as "Prefab/Name". The dictionaries are static, so the
	/// cache is shared by all callers and lasts across scene loads.
	/// </summary>
	private static Dictionary<string, GameObject> prefabDict = new Dictionary<string, GameObject>();
	private static Dictionary<string, Sprite> spriteDict = new Dictionary<string, Sprite>();

	public static SceneControl MakeSceneControlDontDestroy()
	{
		return MakeObjectDontDestroy("SceneControl").AddComponent<SceneControl>();
	}

	public static DataControl MakeDataControlDontDestroy()
	{
		return MakeObjectDontDestroy("DataControl").AddComponent<DataControl>();
	}

	public static SfxControl MakeSfxControlDontDestroy()
	{
		return MakeObjectDontDestroy("SfxControl").AddComponent<SfxControl>();
	}

	public static BgmControl MakeBgmControlDontDestroy()
	{
		return MakeObjectDontDestroy("BgmControl").AddComponent<BgmControl>();
	}

	public static NetworkControl MakeNetworkControlDontDestroy()
	{
		return MakeObjectDontDestroy("NetworkControl").AddComponent<NetworkControl>();
    }

    public static ServiceControl MakeServiceControlDontDestroy()
    {
        return MakeObjectDontDestroy("ServiceControl").AddComponent<ServiceControl>();
    }

    public static FacebookControl MakeFacebookControlDontDestroy()
    {
        return MakeObjectDontDestroy("FacebookControl").AddComponent<FacebookControl>();
    }

	public static IapControl MakeIapControlDontDestroy()
	{
		return MakeObjectDontDestroy("IapControl").AddComponent<IapControl>();
	}

	public static PluginsControl MakePluginsControlDontDestroy()
	{
		return MakeObjectDontDestroy("PluginsControl").AddComponent<PluginsControl>();
	}

    public static TapjoyControl MakeTapjoyControlDontDestroy()
    {
        return MakeObjectDontDestroy("TapjoyControl").AddComponent<TapjoyControl>();
    }

    public static AdControl MakeAdControlDontDestroy()
    {
        return MakeObjectDontDestroy("AdControl").AddComponent<AdControl>();
    }

    public static void ClearAssets()
	{
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// SetParent keeps the world position by default. Saving the prefab's local position and scale
	/// first and writing them back afterwards places the copy relative to the new parent. Without
	/// that step it would shift and rescale.
	/// </summary>
	public static GameObject MakePrefab(Transform parent, string prefab)
	{
		GameObject obj = CreatePrefab(prefab);
		Transform trans = obj.transform;

		Vector3 localPosition = trans.localPosition;
		Vector3 localScale = trans.localScale;
		trans.SetParent( parent );
		trans.localPosition = localPosition;
		trans.localScale = localScale;

		return obj;
    }

	/// <summary>
	/// A null object is ignored. Otherwise destruction is scheduled after the given delay rather
	/// than happening inside this call.
	/// </summary>
	public static void RemovePrefab(GameObject obj)
	{
		if (obj != null)
			Destroy(obj, 0.001f);
	}

	public static void RemovePrefab(GameObject obj, float time)
	{
		if (obj != null)
			Destroy(obj, time);
	}

	/// <summary>
	/// Looks up "Image/{spriteName}". On a cache miss it loads through Resources and caches the
	/// sprite only when it is found. A missing sprite therefore returns null every time and is
	/// retried on each call. Whether cached or newly loaded, the caller gets an Instantiate copy.
	/// </summary>
	public static Sprite CreateSprite(string spriteName)
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendFormat("Image/{0}", spriteName);

		if (spriteDict.ContainsKey(sb.ToString()))
		{
			return Instantiate(spriteDict[sb.ToString()]);
		}
		else
		{
			Sprite sprite = Resources.Load<Sprite>(sb.ToString());
			if (sprite == null)
				return null;

			spriteDict[sb.ToString()] = sprite;
			return Instantiate(sprite);
		}
	}

	static GameObject MakeObjectDontDestroy(string name)
	{
		GameObject obj = new GameObject(name);
		DontDestroyOnLoad(obj);

		return obj;
	}

	/// <summary>
	/// The instance's name is reset to the asset's name, so it does not carry the "(Clone)" suffix
	/// that Instantiate adds.
	/// </summary>
	private static GameObject CreatePrefab(string prefabName)
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendFormat("Prefab/{0}", prefabName);

		if (prefabDict.ContainsKey(sb.ToString()))
		{
			GameObject prefab = Instantiate(prefabDict[sb.ToString()]);
			prefab.name = prefabDict[sb.ToString()].name;
			return prefab;
		}
		else
		{
			prefabDict[sb.ToString()] = Resources.Load<GameObject>(sb.ToString());
			GameObject prefab = Instantiate(prefabDict[sb.ToString()]);
			prefab.name = prefabDict[sb.ToString()].name;
			return prefab;
		}
	}
}
