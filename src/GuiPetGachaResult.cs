/*
 * Shows the result of a single pull: the grade text plus a 3D model of the drawn pet under
 * m_spawn. Each SetData destroys the previous model before loading the new prefab, so only one
 * model is ever present.
 */
using UnityEngine;

public class GuiPetGachaResult : SingletonUi<GuiPetGachaResult>
{
    [SerializeField]
    private UILabel m_labelGrade = null;

    [SerializeField]
    private Transform m_spawn = null;

    private Monster m_pet = null;

    private TablePet.Param m_petData = null;

    public override void Open()
    {
        base.Open();
    }

    public override void Close()
    {
        base.Close();
    }

    public void SetData(TablePet.Param petData)
    {
        m_petData = petData;

        m_labelGrade.gameObject.SetActive(true);
        m_labelGrade.text = Func.GradeToString(m_petData.Grade);

        if(m_pet != null)
        {
            // DestroyImmediate removes the old model right away, so it is gone before the new one
            // is parented under the same spawn point.
            DestroyImmediate(m_pet.gameObject);
            m_pet = null;
        }

        GameObject assetGameObject = SingletonMono<AssetBundleMgr>.Instance.Load(m_petData.Prefab, typeof(GameObject)) as GameObject;

        GameObject obj = Instantiate(assetGameObject);
        if (obj != null)
        {
            Monster monster = obj.GetComponent<Monster>();
            // Copying the asset name drops the "(Clone)" suffix that Unity adds to instantiated
            // objects.
            monster.gameObject.name = assetGameObject.name;
            monster.gameObject.SetActive(true);
            // The local transform is reset after parenting, so the model sits exactly on the spawn
            // point at unit scale whatever the prefab's own transform was.
            monster.gameObject.transform.parent = m_spawn;
            monster.gameObject.transform.localPosition = Vector3.zero;
            monster.gameObject.transform.localRotation = Quaternion.identity;
            monster.gameObject.transform.localScale = Vector3.one;

            m_pet = monster;
        }
    }
}
