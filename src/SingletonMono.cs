/*
 * Base of the managers that live on a GameObject. Instance keeps the found object while it is
 * alive (a destroyed one compares equal to null), else takes the scene's T, else makes a new
 * GameObject named after T that survives scene loads. The base has no Awake, so derived classes
 * may declare their own.
 */
using UnityEngine;

public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T m_instance;

	public static T Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = FindObjectOfType<T>();
				if (m_instance == null)
				{
					GameObject go = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(go);
					m_instance = go.AddComponent<T>();
				}
			}
			return m_instance;
		}
	}
}
