// Stand-in for the NGUI layout library: a grid that lays its children out in cells, and the scroll
// view that holds it.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    // Cells per row before the next row starts; 0 keeps every child on one row.
    public int maxPerLine = 0;
    public bool hideInactive = false;

    // The grid's children in order; inactive ones are left out only when hideInactive is set.
    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform child = transform.GetChild(i);
            if (!hideInactive || child.gameObject.activeSelf)
                list.Add(child);
        }
        return list;
    }

    public void AddChild(Transform child)
    {
        child.parent = transform;
        Reposition();
    }

    // Cell i goes to column i % maxPerLine and row i / maxPerLine, rows going down; z is kept.
    public void Reposition()
    {
        List<Transform> list = GetChildList();
        for (int i = 0; i < list.Count; ++i)
        {
            int x = maxPerLine > 0 ? i % maxPerLine : i;
            int y = maxPerLine > 0 ? i / maxPerLine : 0;
            list[i].localPosition = new Vector3(x * cellWidth, -y * cellHeight, list[i].localPosition.z);
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    private Vector3 m_startPosition;

    void Awake()
    {
        m_startPosition = transform.localPosition;
    }

    // Scrolls back to the start: the view returns to the local position it woke up at.
    public void ResetPosition()
    {
        transform.localPosition = m_startPosition;
    }
}
