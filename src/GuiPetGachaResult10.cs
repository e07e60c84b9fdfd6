/*
 * Lists the pets from a ten-pull in a grid, one cell per PetData and in draw order. It keeps the
 * same grow-only pattern as the pet window: clone the template until there are enough cells, clear
 * every cell, then fill from the start. When there are more cells than results, which happens
 * after an earlier larger batch, the extra cells stay cleared.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuiPetGachaResult10 : SingletonUi<GuiPetGachaResult10>
{
    [SerializeField]
    private UIGrid m_grid = null;

    [SerializeField]
    private GameObject m_gridPet = null;

    [SerializeField]
    private UIScrollView m_scrollView = null;

    public override void Open()
    {
        base.Open();
    }

    public override void Close()
    {
        base.Close();
    }

    public void SetData(List<PetData> resultPetList)
    {
        m_gridPet.SetActive(false);

        List<Transform> childList = m_grid.GetChildList();

        if (childList.Count != resultPetList.Count)
        {
            // Only the shortfall is created: an 11-pet result with no cells yet creates 11, and a
            // later 11-pet result creates none.
            for (int i = 0; i < resultPetList.Count - childList.Count; i++)
            {
                GameObject obj = Object.Instantiate(m_gridPet);
                if (obj == null)
                {
                    continue;
                }

                GuiPetInfoEnchant_GridItem gridPet = obj.GetComponent<GuiPetInfoEnchant_GridItem>();
                if (gridPet != null)
                {
                    gridPet.Clear();
                }
                m_grid.AddChild(obj.transform);
                obj.SetActive(true);

                obj.transform.localScale = Vector3.one;
            }
        }

        childList = m_grid.GetChildList();

        // Clearing every cell first keeps leftover data from the previous batch out of any cell
        // beyond this result count.
        for (int i = 0; i < childList.Count; i++)
        {
            GuiPetInfoEnchant_GridItem gridPet = childList[i].GetComponent<GuiPetInfoEnchant_GridItem>();
            if (gridPet != null)
            {
                gridPet.Clear();
            }
        }

        int gridIndex = 0;

        childList = m_grid.GetChildList();
        for (int i = 0; i < resultPetList.Count; i++)
        {
            PetData petData = resultPetList[i];

            TablePet.Param result = SingletonMono<TableMgr>.Instance.m_tablePet.Find(petData.index);

            // gridIndex advances only when a cell has the grid-item component, so a cell without
            // it is reused by the next pet rather than skipped.
            GuiPetInfoEnchant_GridItem gridPet = childList[gridIndex].GetComponent<GuiPetInfoEnchant_GridItem>();
            if (gridPet != null)
            {
                gridPet.SetData(petData);
                gridIndex++;
            }
        }
    }
}
