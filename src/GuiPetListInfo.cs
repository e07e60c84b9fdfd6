/*
 * Detail panel for a catalog pet. A list cell calls SetData right after Open; it writes the grade,
 * level 1 of the pet's maximum, and the base attack, critical and evade rates. It then swaps in a
 * 3D model of the pet under the spawn point. Only one preview model exists at a time, because the
 * previous one is destroyed first.
 */
using UnityEngine;

public class GuiPetListInfo : SingletonUi<GuiPetListInfo>
{
	[SerializeField] private UILabel m_labelGrade;
	[SerializeField] private UILabel m_labelLevel;
	[SerializeField] private UILabel m_labelStat;
	[SerializeField] private Transform m_spawn;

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

		// The previous preview is destroyed so repeated SetData calls don't stack models under the
		// spawn point.
		if(m_pet != null)
		{
			DestroyImmediate(m_pet.gameObject);
			m_pet = null;
		}

		m_labelGrade.gameObject.SetActive( true );
		m_labelGrade.text = Func.GradeToString( m_petData.Grade );
		m_labelLevel.text = string.Format("LV.{0}/{1}", 1, m_petData.MaxLevel);

		string stat = SingletonMono<TableMgr>.Instance.m_tableText.GetText("stat_grade") + " " + Func.GradeToString(m_petData.Grade) + "\n";
		stat += SingletonMono<TableMgr>.Instance.m_tableText.GetText("stat_atk") + " " + m_petData.Atk + "\n";
		stat += SingletonMono<TableMgr>.Instance.m_tableText.GetText("stat_cri_rate") + " " + m_petData.CriRate + "%\n";
		stat += SingletonMono<TableMgr>.Instance.m_tableText.GetText("stat_evade_rate") + " " + m_petData.EvadeRate + "%";
		m_labelStat.text = stat;


		GameObject obj = SingletonMono<AssetBundleMgr>.Instance.Load(m_petData.Prefab, typeof(GameObject)) as GameObject;
		GameObject newObject = GameObject.Instantiate( obj );
		if(newObject != null)
		{
			Monster monster = newObject.GetComponent<Monster>();

			newObject.name = obj.name;
			monster.gameObject.SetActive(true);
			// The model is parented under m_spawn with a zeroed local transform, so it sits
			// exactly at the preview anchor.
			monster.gameObject.transform.parent = m_spawn;
			monster.gameObject.transform.localPosition = Vector3.zero;
			monster.gameObject.transform.localRotation = Quaternion.identity;
			monster.gameObject.transform.localScale = Vector3.one;

			m_pet = monster;
		}
	}
}
