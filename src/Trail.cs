/*
 * The swing trail on a weapon. StartTrail begins emitting; while emitting (and enabled) each
 * LateUpdate samples the transform's position into a list of recent points, dropping the oldest
 * beyond m_maxPoint. EndTrail stops emitting and leaves the points; ClearTrail stops and empties it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Trail : MonoBehaviour
{
	[SerializeField] private int m_maxPoint = 10;

	private bool m_isEmit = false;
	private List<Vector3> m_pointList = new List<Vector3>();

	#region public

	public void StartTrail()
	{
		m_isEmit = true;
	}

	public void EndTrail()
	{
		m_isEmit = false;
	}

	public void ClearTrail()
	{
		m_isEmit = false;
		m_pointList.Clear();
	}

	#endregion public

	private void LateUpdate()
	{
		if (m_isEmit == false)
		{
			return;
		}

		m_pointList.Add(transform.position);
		if (m_pointList.Count > m_maxPoint)
		{
			m_pointList.RemoveAt(0);
		}
	}
}
