/*
 * Skill upgrade window. The first time it is shown, it builds one GuiSkill_GridSkill row per entry
 * of the skill table. Each time it opens or a row is upgraded, it refreshes every row from the
 * saved skill levels. Opening and closing also show and hide the stage menu through StageMgr.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiSkill : SingletonUi<GuiSkill> 
{
    [SerializeField]
    private UIGrid m_grid;
    [SerializeField]
    private GameObject m_gridItem;
    
    public override void Open()
    {
        base.Open();

        SingletonMono<StageMgr>.Instance.ShowMenu(true);
        // The template row stays hidden; only its clones are added to the grid.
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
        List<TableSkill.Param> list = SingletonMono<TableMgr>.Instance.m_tableSkill.m_list;

        List<Transform> lstGridItem = null;
        lstGridItem = m_grid.GetChildList();

        // Rows are created only while the grid is empty, so later calls reuse the existing ones.
        if (lstGridItem.Count == 0)
        {
            foreach (TableSkill.Param data in list)
            {
                GameObject gridItem = GameObject.Instantiate(m_gridItem);

                if (gridItem == null)
                    continue;

                GuiSkill_GridSkill skillItem = gridItem.GetComponent<GuiSkill_GridSkill>();
                skillItem.SetData(data);

                m_grid.AddChild(gridItem.transform);
                gridItem.transform.localScale = Vector3.one;
                gridItem.SetActive(true);
            }
        }
    }

    public void Refresh()
    {
        Clear();

        List<TableSkill.Param> list = SingletonMono<TableMgr>.Instance.m_tableSkill.m_list;
        List<Transform> grids = m_grid.GetChildList();
        
        // Pairs the i-th grid child with the i-th table row, so the grid needs at least as many
        // children as the table has rows.
        int gridIndex = 0;
        foreach (TableSkill.Param data in list)
        {
            GuiSkill_GridSkill item = grids[gridIndex].GetComponent<GuiSkill_GridSkill>();
            item.SetData(data);
            gridIndex++;
        }
    }

    public void OnButton_Close()
    {
        Singleton<GuiMgr>.Instance.Button_Sound();
        Close();
    }
}
