/*
 * Stat upgrade window that works like the skill window but also holds the upgrade step size. Grid
 * rows are built once from the stat table and refreshed from saved levels. The size toggles set
 * m_upSize, which each GuiStat_GridStat reads through UpSize for both its price label and its
 * purchase. Every size change re-runs Refresh so the prices follow the new size.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiStat : SingletonUi<GuiStat> 
{
    [SerializeField]
    private UIGrid m_grid;
    [SerializeField]
    private GameObject m_gridItem;
    [SerializeField]
    private UIScrollView m_scrollView;

    /// <summary>
    /// Levels bought per press. It starts at 1 and is always one of 1, 25, 100 or 1000.
    /// </summary>
    private int m_upSize = 1;

    // Get
    public int UpSize
    {
        get {
            return m_upSize;
        }
    }

    public override void Open()
    {
        base.Open();

        SingletonMono<StageMgr>.Instance.ShowMenu(true);
        m_gridItem.gameObject.SetActive(false);
        Refresh();
    }

    public override void Close()
    {
        base.Close();

        SingletonMono<StageMgr>.Instance.ShowMenu(false);
    }

    void Clear()
    {
        List<TableStat.Param> list = SingletonMono<TableMgr>.Instance.m_tableStat.m_list;

        List<Transform> lstGridItem = null;
        lstGridItem = m_grid.GetChildList();

        if (lstGridItem.Count == 0)
        {
            foreach (TableStat.Param data in list)
            {
                GameObject gridItem = GameObject.Instantiate(m_gridItem);

                if (gridItem == null)
                    continue;

                GuiStat_GridStat statItem = gridItem.GetComponent<GuiStat_GridStat>();
                statItem.SetData(data);

                m_grid.AddChild(gridItem.transform);
                gridItem.transform.localScale = Vector3.one;
                gridItem.SetActive(true);
            }

            // Resets the scroll view once, right after the rows are first built.
            m_scrollView.ResetPosition();
        }
    }

    public void Refresh()
    {
        Clear();

        List<TableStat.Param> list = SingletonMono<TableMgr>.Instance.m_tableStat.m_list;
        List<Transform> grids = m_grid.GetChildList();
        
        int gridIndex = 0;
        foreach (TableStat.Param data in list)
        {
            GuiStat_GridStat item = grids[gridIndex].GetComponent<GuiStat_GridStat>();
            item.SetData(data);
            gridIndex++;
        }
    }

    public void OnButton_Close()
    {
        Singleton<GuiMgr>.Instance.Button_Sound();
        Close();
    }

    public void OnToggle_Size(GameObject obj)
    {
        UIToggle toggle = obj.GetComponent<UIToggle>();
        // Events for a toggle being switched off are ignored, so only the newly selected tab sets
        // the size.
        if (toggle.value == false)
            return;

        // The size is chosen by the toggle's GameObject name; an unknown name falls back to 1.
        if(toggle.name.Equals("TabSize_1"))
            m_upSize = 1;
        else if(toggle.name.Equals("TabSize_25"))
            m_upSize = 25;
        else if(toggle.name.Equals("TabSize_100"))
            m_upSize = 100;
        else if(toggle.name.Equals("TabSize_1000"))
            m_upSize = 1000;
        else
            m_upSize = 1;
        
        Refresh();
    }
}
