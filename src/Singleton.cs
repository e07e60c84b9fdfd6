/*
 * Base of the plain managers (UserDataMgr, GuiMgr, TimeMgr): one instance per type, created on
 * first use and reachable as Singleton<T>.Instance or through the derived name (UserDataMgr.Instance).
 */
public class Singleton<T> where T : class, new()
{
	private static T m_instance;

	public static T Instance
	{
		get
		{
			if (m_instance == null)
				m_instance = new T();
			return m_instance;
		}
	}
}
