/*
 * Base of the panels under "UI Root/Camera". Instance keeps the found panel while it is alive,
 * else looks for it under the camera (closed panels too), else instantiates the view "Gui/<T>"
 * there, closed. Open and Close show and hide the panel; the base has no Awake or Start.
 */
using UnityEngine;

public class SingletonUi<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T m_instance;

	public static T Instance
	{
		get
		{
			if (m_instance == null)
			{
				GameObject camera = GameObject.Find("UI Root/Camera");
				if (camera != null)
					m_instance = camera.GetComponentInChildren<T>(true);

				if (m_instance == null)
				{
					GameObject prefab = Resources.Load("Gui/" + typeof(T).Name) as GameObject;
					if (prefab == null)
						return null;

					GameObject go = Instantiate(prefab);
					go.name = typeof(T).Name;
					if (camera != null)
						go.transform.parent = camera.transform;
					go.transform.localPosition = Vector3.zero;
					go.transform.localScale = Vector3.one;
					go.SetActive(false);
					m_instance = go.GetComponent<T>();
				}
			}
			return m_instance;
		}
	}

	public virtual void Open()
	{
		gameObject.SetActive(true);
	}

	public virtual void Close()
	{
		gameObject.SetActive(false);
	}

	public bool IsOpen()
	{
		return gameObject.activeSelf;
	}
}
