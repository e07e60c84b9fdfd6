/*
 * Runs the pet summon screen, with three paid summons that share one pattern: check the currency,
 * check free pet slots, deduct the price, refresh the menu, then summon. A ruby single pull and a
 * ruby ten-pull draw from a higher grade table, and a bluestone single pull draws from a lower
 * one. Each summon adds new level-1, unequipped pets to petDataList, refreshes the pet grid, saves
 * locally, and on Android also saves to the cloud. The ten-pull adds eleven pets, and the eleventh
 * is a guaranteed grade 6 pet when none of the first ten were grade 6.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiPetGacha : SingletonUi<GuiPetGacha>
{
    [SerializeField]
    private UILabel m_labelPrice = null;

    [SerializeField]
    private UILabel m_labelPrice_Bluestone = null;

    public override void Open()
    {
        base.Open();

        // These shown prices are fixed text and must match the summonPrice values in the button
        // handlers: 100 rubies for a single pull and 1000 bluestone, which is also the ruby price
        // of a ten-pull.
        m_labelPrice.text = "100";
        m_labelPrice_Bluestone.text = "1000";
    }

    public override void Close()
    {
        base.Close();
    }

    public void OnButton_Ok()
    {
        Singleton<GuiMgr>.Instance.Button_Sound();

        int summonPrice = 100;

        if (summonPrice > Singleton<UserDataMgr>.Instance.m_db.userInfo.luby)
        {
            string text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("shop_not_luby");
            SingletonUi<GuiMsgBox>.Instance.Open(text);
        }
        else
        {
            // A pull needs at least one free slot, so owning as many pets as petInvenSize blocks
            // it before any currency is taken.
            if (Singleton<UserDataMgr>.Instance.m_db.petDataList.Count >= Singleton<UserDataMgr>.Instance.m_db.petInvenSize)
            {
                string text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("pet_gacha_slot_max");
                SingletonUi<GuiMsgBox>.Instance.Open(text);
            }
            else
            {
                // The price is taken and the menu currency display refreshed before the pet is
                // drawn.
                Singleton<UserDataMgr>.Instance.m_db.userInfo.luby -= summonPrice;
                SingletonUi<GuiMenu>.Instance.RefreshUserData();
                SpecialSummon();
            }
        }
    }

    public void OnButton_Summon10()
    {
        Singleton<GuiMgr>.Instance.Button_Sound();

        int summonPrice = 1000;

        if (summonPrice > Singleton<UserDataMgr>.Instance.m_db.userInfo.luby)
        {
            string text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("shop_not_luby");
            SingletonUi<GuiMsgBox>.Instance.Open(text);
        }
        else
        {
            if (Singleton<UserDataMgr>.Instance.m_db.petDataList.Count >= Singleton<UserDataMgr>.Instance.m_db.petInvenSize)
            {
                string text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("pet_gacha_slot_max");
                SingletonUi<GuiMsgBox>.Instance.Open(text);
                return;
            }

            // A ten-pull adds eleven pets, ten draws plus the bonus, so it needs 11 free slots.
            // For example, 20 owned pets and 30 slots give 31 > 30 and the pull is refused. The
            // check above stays separate so that a full inventory gets its own message.
            if (Singleton<UserDataMgr>.Instance.m_db.petDataList.Count + 10 + 1 > Singleton<UserDataMgr>.Instance.m_db.petInvenSize)
            {
                string text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("pet_gacha_slot_not_enough");
                SingletonUi<GuiMsgBox>.Instance.Open(text);
                return;
            }

            Singleton<UserDataMgr>.Instance.m_db.userInfo.luby -= summonPrice;
            SingletonUi<GuiMenu>.Instance.RefreshUserData();
            SpecialSummon10();
        }
    }

    public void OnButton_OkBluestone()
    {
        Singleton<GuiMgr>.Instance.Button_Sound();

        int summonPrice = 1000;

        if (summonPrice > Singleton<UserDataMgr>.Instance.m_db.userInfo.blueStone)
        {
            string text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("shop_not_bluestone");
            SingletonUi<GuiMsgBox>.Instance.Open(text);
        }
        else
        {
            if (Singleton<UserDataMgr>.Instance.m_db.petDataList.Count >= Singleton<UserDataMgr>.Instance.m_db.petInvenSize)
            {
                string text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("pet_gacha_slot_max");
                SingletonUi<GuiMsgBox>.Instance.Open(text);
            }
            else
            {
                Singleton<UserDataMgr>.Instance.m_db.userInfo.blueStone -= summonPrice;
                SingletonUi<GuiMenu>.Instance.RefreshUserData();
                NormalSummon();
            }
        }
    }

    void NormalSummon()
    {
        TablePet.Param result = null;
        List<TablePet.Param> list = null;

        // Each grade is tried only after all the earlier ones fail. If each roll passes with its
        // stated percentage, the grade odds are 1: 70%, 2: 12%, 3: 5.4% and 4: 0.63%, and the
        // fallback to grade 1 takes the remaining 11.97%, for 81.97% grade 1 in total.
        if (Func.IsPercentRate(70f))
        {
            list = SingletonMono<TableMgr>.Instance.m_tablePet.GetGradeList(1);
        }
        else if (Func.IsPercentRate(40f))
        {
            list = SingletonMono<TableMgr>.Instance.m_tablePet.GetGradeList(2);
        }
        else if (Func.IsPercentRate(30f))
        {
            list = SingletonMono<TableMgr>.Instance.m_tablePet.GetGradeList(3);
        }
        else if (Func.IsPercentRate(5f))
        {
            list = SingletonMono<TableMgr>.Instance.m_tablePet.GetGradeList(4);
        }
        else
        { 
            list = SingletonMono<TableMgr>.Instance.m_tablePet.GetGradeList(1);
        }

        // An empty grade list ends the summon here, before any pet is added or Save runs.
        if (list.Count == 0)
        {
            return;
        }

        int ran = Random.Range(0, list.Count);

        result = list[ran];

        if (result != null)
        {
            SingletonUi<GuiPetGachaResult>.Instance.Open();
            SingletonUi<GuiPetGachaResult>.Instance.SetData(result);
        }

        // New pets always start at level 1 with no enchant and equip 0, so they are not placed on
        // the team.
        PetData petData = new PetData();
        if (petData != null)
        {
            petData.index = result.Index;
            petData.level = 1;
            petData.enchant = 0;
            petData.equip = 0;
            
            Singleton<UserDataMgr>.Instance.m_db.petDataList.Add(petData);
            
            SingletonUi<GuiPet>.Instance.Refresh();
        }

        // The local save runs before the Android cloud save, so the cloud copy includes the pet
        // just added.
        Singleton<UserDataMgr>.Instance.Save();

        if (Application.platform == RuntimePlatform.Android)
        {
            SingletonMono<AndroidPlayGameMgr>.Instance.SaveToCloud();
        }
    }

    void SpecialSummon()
    {
        TablePet.Param result = null;
        List<TablePet.Param> list = null;

        // Same cascade as NormalSummon but over grades 3 to 7. With percentage rolls the odds are
        // 3: 70%, 4: 15%, 5: 6%, 6: 1.8% and 7: 0.216%, and the fallback to grade 5 brings grade 5
        // to 12.984% in total.
        if (Func.IsPercentRate(70f))
        {
            list = SingletonMono<TableMgr>.Instance.m_tablePet.GetGradeList(3);
        }
        else if (Func.IsPercentRate(50f))
        {
            list = SingletonMono<TableMgr>.Instance.m_tablePet.GetGradeList(4);
        }
        else if (Func.IsPercentRate(40f))
        {
            list = SingletonMono<TableMgr>.Instance.m_tablePet.GetGradeList(5);
        }
        else if (Func.IsPercentRate(20f))
        {
            list = SingletonMono<TableMgr>.Instance.m_tablePet.GetGradeList(6);
        }
        else if (Func.IsPercentRate(3f))
        {
            list = SingletonMono<TableMgr>.Instance.m_tablePet.GetGradeList(7);
        }
        else
        { 
            list = SingletonMono<TableMgr>.Instance.m_tablePet.GetGradeList(5);
        }

        if (list.Count == 0)
        {
            return;
        }

        int ran = Random.Range(0, list.Count);

        result = list[ran];

        if (result != null)
        {
            SingletonUi<GuiPetGachaResult>.Instance.Open();
            SingletonUi<GuiPetGachaResult>.Instance.SetData(result);

            
            PetData petData = new PetData();
            if (petData != null)
            {
                petData.index = result.Index;
                petData.level = 1;
                petData.enchant = 0;
                petData.equip = 0;

                Singleton<UserDataMgr>.Instance.m_db.petDataList.Add(petData);

                SingletonUi<GuiPet>.Instance.Refresh();
            }
        }

        Singleton<UserDataMgr>.Instance.Save();

        if (Application.platform == RuntimePlatform.Android)
        {
            SingletonMono<AndroidPlayGameMgr>.Instance.SaveToCloud();
        }
    }

    /// <summary>
    /// Draws from the same grade cascade as SpecialSummon but only returns the row. It opens no
    /// window and adds nothing, so SpecialSummon10 can use it for each of its draws. It returns
    /// null when the chosen grade has no pets.
    /// </summary>
    TablePet.Param RandomSpecialSummon()
    {
        TablePet.Param result = null;
        List<TablePet.Param> list = null;

        if (Func.IsPercentRate(70f))
        {
            list = SingletonMono<TableMgr>.Instance.m_tablePet.GetGradeList(3);
        }
        else if (Func.IsPercentRate(50f))
        {
            list = SingletonMono<TableMgr>.Instance.m_tablePet.GetGradeList(4);
        }
        else if (Func.IsPercentRate(40f))
        {
            list = SingletonMono<TableMgr>.Instance.m_tablePet.GetGradeList(5);
        }
        else if (Func.IsPercentRate(20f))
        {
            list = SingletonMono<TableMgr>.Instance.m_tablePet.GetGradeList(6);
        }
        else if (Func.IsPercentRate(3f))
        {
            list = SingletonMono<TableMgr>.Instance.m_tablePet.GetGradeList(7);
        }
        else
        {
            list = SingletonMono<TableMgr>.Instance.m_tablePet.GetGradeList(5);
        }

        if (list.Count == 0)
        {
            return null;
        }

        int ran = Random.Range(0, list.Count);
        result = list[ran];

        return result;
    }

    /// <summary>
    /// Always draws uniformly from grade 6 and returns null when that grade list is empty.
    /// SpecialSummon10 uses it to guarantee the bonus pet.
    /// </summary>
    TablePet.Param RandomSSSSummon()
    {
        TablePet.Param result = null;
        List<TablePet.Param> list = null;

        list = SingletonMono<TableMgr>.Instance.m_tablePet.GetGradeList(6);

        if (list.Count == 0)
        {
            return null;
        }

        int ran = Random.Range(0, list.Count);
        result = list[ran];

        return result;
    }

    void SpecialSummon10()
    {
        List<PetData> resultPetList = new List<PetData>();
        resultPetList.Clear();

        // Set only when a draw is exactly grade 6; a grade 7 draw does not set it. It decides
        // which kind of draw the eleventh pet gets.
        bool hasSSS = false;

        for (int i = 0; i < 10; i++)
        {
            // A null draw adds nothing, so fewer than ten pets can come from this loop.
            TablePet.Param result = RandomSpecialSummon();
            if (result != null)
            {
                if (result.Grade == 6)
                {
                    hasSSS = true;
                }
                PetData petData = new PetData();
                if (petData != null)
                {
                    petData.index = result.Index;
                    petData.level = 1;
                    petData.enchant = 0;
                    petData.equip = 0;

                    Singleton<UserDataMgr>.Instance.m_db.petDataList.Add(petData);
                    resultPetList.Add(petData);
                    
                    SingletonUi<GuiPet>.Instance.Refresh();
                }
            }
        }

        // When a grade 6 pet already appeared, the bonus is one more ordinary special draw.
        // Otherwise it is taken from the grade 6 list, so every ten-pull holds at least one grade
        // 6 pet when that list has entries.
        if (hasSSS)
        {
            TablePet.Param result = RandomSpecialSummon();
            PetData petData = new PetData();
            if (result != null)
            {
                petData.index = result.Index;
                petData.level = 1;
                petData.enchant = 0;
                petData.equip = 0;

                Singleton<UserDataMgr>.Instance.m_db.petDataList.Add(petData);
                resultPetList.Add(petData);

                SingletonUi<GuiPet>.Instance.Refresh();
            }
        }
        else
        {
            TablePet.Param result = RandomSSSSummon();
            PetData petData = new PetData();
            if (result != null)
            {
                petData.index = result.Index;
                petData.level = 1;
                petData.enchant = 0;
                petData.equip = 0;

                Singleton<UserDataMgr>.Instance.m_db.petDataList.Add(petData);
                resultPetList.Add(petData);

                SingletonUi<GuiPet>.Instance.Refresh();
            }
        }

        // The result window reads the list straight away in SetData, which is why clearing it
        // afterwards does not affect what is shown.
        SingletonUi<GuiPetGachaResult10>.Instance.Open();
        SingletonUi<GuiPetGachaResult10>.Instance.SetData(resultPetList);

        resultPetList.Clear();

        Singleton<UserDataMgr>.Instance.Save();

        if (Application.platform == RuntimePlatform.Android)
        {
            SingletonMono<AndroidPlayGameMgr>.Instance.SaveToCloud();
        }
    }
}
