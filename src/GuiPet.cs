/*
 * Shows the owned-pet grid, the team slots and an owned/capacity count, all rebuilt from the user
 * save data whenever Refresh runs. Open runs Refresh, and the summon screen runs it again after
 * each pet it adds, so the grid stays in step with petDataList. The grid only ever grows: cells
 * are cloned from a template until there are petInvenSize of them, then every cell is cleared and
 * the first petDataList.Count cells are filled in list order. TeamInMode stores a pending pet and
 * switches every team slot in or out of team-in mode.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuiPet : SingletonUi<GuiPet>
{
    [SerializeField]
    private UIGrid m_grid = null;

    [SerializeField]
    private GameObject m_gridPet = null;

    [SerializeField]
    private UIScrollView m_scrollView = null;

    [SerializeField]
    private UILabel m_labelSlotSize = null;

    [SerializeField]
    private List<GuiPet_GridPet> m_teamPetList = new List<GuiPet_GridPet>();

    /// <summary>
    /// Pet chosen to be placed on the team, or null when no placement is pending; it is set only
    /// through TeamInMode.
    /// </summary>
    private PetData m_teamUserPetData = null;

    public PetData TeamUserPetData
    {
        get { return m_teamUserPetData; }
    }

    public override void Open()
    {
        base.Open();

        // The menu is shown while this window is open and hidden again in Close, so the two calls
        // must stay paired.
        SingletonMono<StageMgr>.Instance.ShowMenu(true);

        Refresh();
    }

    public override void Close()
    {
        base.Close();

        SingletonMono<StageMgr>.Instance.ShowMenu(false);
    }

    public void Refresh()
    {
        // Team slots are emptied first so that a slot whose pet is no longer equipped shows empty
        // after the refill below.
        for (int i = 0; i < m_teamPetList.Count; i++)
        {
            m_teamPetList[i].Clear(i);
        }

        // The template cell is hidden so that only its clones appear in the grid, and each clone
        // is activated once it is added.
        m_gridPet.SetActive(false);

        int petOwnSize = Singleton<UserDataMgr>.Instance.m_db.petDataList.Count;
        int petInvenSize = Singleton<UserDataMgr>.Instance.m_db.petInvenSize;

        // For example, 15 owned pets and 20 inventory slots show "15/20".
        m_labelSlotSize.text = string.Format("{0}/{1}", petOwnSize, petInvenSize);

        List<Transform> childList = m_grid.GetChildList();

        if (childList.Count != petInvenSize)
        {
            // Adds only the shortfall: 12 existing cells and a capacity of 20 create 8 more. When
            // there are already more cells than the capacity, the bound is negative and nothing is
            // created or removed.
            for (int i = 0; i < petInvenSize - childList.Count; i++)
            {
                GameObject obj = Object.Instantiate(m_gridPet);
                if (obj == null)
                {
                    continue;
                }

                GuiPet_GridPet gridPet = obj.GetComponent<GuiPet_GridPet>();
                if (gridPet != null)
                {
                    gridPet.Clear(i);
                }
                m_grid.AddChild(obj.transform);
                obj.SetActive(true);

                obj.transform.localScale = Vector3.one;
            }
        }

        childList = m_grid.GetChildList();

        // Every cell is cleared before any is filled, so cells past the owned count stay as empty
        // slots.
        for (int i = 0; i < childList.Count; i++)
        {
            GuiPet_GridPet gridPet = childList[i].GetComponent<GuiPet_GridPet>();
            if (gridPet != null)
            {
                gridPet.Clear(i);
            }
        }

        childList = m_grid.GetChildList();

        for (int i = 0; i < childList.Count; i++)
        {
            GuiPet_GridPet gridPet = childList[i].GetComponent<GuiPet_GridPet>();
            if (gridPet != null)
            {
                if (i < Singleton<UserDataMgr>.Instance.m_db.petDataList.Count)
                {
                    PetData petData = Singleton<UserDataMgr>.Instance.m_db.petDataList[i];
                    gridPet.SetData(petData);

                    // An equip value of n places the pet in team slot n-1, so equip must lie
                    // between 1 and the number of team slots; 0 means not on the team.
                    if (petData.equip > 0)
                    {
                        m_teamPetList[petData.equip - 1].SetData(petData);
                    }
                    
                }
            }
        }
    }

    public void TeamInMode(PetData userPetData)
    {
        m_teamUserPetData = userPetData;

        // A non-null pet puts every team slot into team-in mode, and null takes them all out of
        // it.
        foreach (GuiPet_GridPet item in m_teamPetList)
        {
            if (m_teamUserPetData != null)
            {
                item.TeamInMode(true);
            }
            else
            {
                item.TeamInMode(false);
            }
        }
    }

    public void OnButton_PetList()
    {
        Singleton<GuiMgr>.Instance.Button_Sound();

        SingletonUi<GuiPetList>.Instance.Open();
    }

    public void OnButton_PetGacha()
    {
        Singleton<GuiMgr>.Instance.Button_Sound();

        SingletonUi<GuiPetGacha>.Instance.Open();
    }

    public void OnButton_PetSlotAdd()
    {
        Singleton<GuiMgr>.Instance.Button_Sound();

        SingletonUi<GuiPetSlotAdd>.Instance.Open();
    }

    void FuncBuySlot()
    {
    }

    
}
