/*
 * Shared UI helpers reached through Singleton<GuiMgr>: the click sound every panel plays, a check
 * for whether the pointer is over UI, texture and prefab loading through AssetBundleMgr, and a
 * language refresh that walks all screens.
 */
using UnityEngine;

public class GuiMgr : Singleton<GuiMgr>
{
	public bool IsPicking()
	{
		// The pointer counts as over the UI only when a ray from the "UI Root/Camera" camera
		// through the mouse position hits a collider on the "UI" layer. A missing camera gives
		// false.
		int nLayerMask = 1 << LayerMask.NameToLayer("UI");

		GameObject cam = GameObject.Find("UI Root/Camera");
		if (cam == null)
		{
			return false;
		}

		Camera camera = cam.GetComponent<Camera>();
		if (camera == null)
		{
			return false;
		}

		Ray ray = camera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, nLayerMask))
		{
			return true;
		}

		return false;
	}

	public Texture GetTexture(string file)
	{
		return SingletonMono<AssetBundleMgr>.Instance.Load(file, typeof(Texture)) as Texture;
	}

	public void Button_Sound()
	{
		SingletonMono<SoundMgr>.Instance.Play("UiButton");
	}

	public void ChangeLanguage()
	{
		GameObject ui = GameObject.Find("UI Root/Camera");
		if (ui == null) { return; }

		// Passing true includes inactive children, so closed panels are relocalized too. The
		// listed screens then rebuild the labels they fill in code.
		GuiLocalize[] lists = ui.GetComponentsInChildren<GuiLocalize>(true);
		for (int i = 0; i < lists.Length; ++i)
		{
			lists[i].Refresh();
		}

		SingletonUi<GuiMenu>.Instance.RefreshFloor();
		SingletonUi<GuiMenu>.Instance.RefreshBtn();
		SingletonUi<GuiOption>.Instance.Refresh();
		SingletonUi<GuiShop>.Instance.Refresh();
		SingletonUi<GuiTip>.Instance.Refresh();
		SingletonUi<GuiCostume>.Instance.Refresh();
		SingletonUi<GuiMission>.Instance.Refresh();
		SingletonUi<GuiStat>.Instance.Refresh();
		SingletonUi<GuiItem>.Instance.Refresh();
	}

	public GuiTeam CreateTeam(Unit unit)
	{
		GameObject goPrefabTeam = null;
		GameObject goTeam = null;

		goPrefabTeam = SingletonMono<AssetBundleMgr>.Instance.Load("Gui/GuiTeam", typeof(GameObject)) as GameObject;
		if (goPrefabTeam == null)
		{
			return null;
		}

		goTeam = GameObject.Instantiate(goPrefabTeam);
		if (goTeam == null)
		{
			return null;
		}
		// The copy starts inactive, with the prefab's rotation and scale, before Play receives the
		// unit. Null is returned if the prefab is missing; if the GuiTeam component is missing,
		// null is returned and Play is skipped.
		goTeam.SetActive(false);

		goTeam.transform.localRotation = goPrefabTeam.transform.localRotation;
		goTeam.transform.localScale = goPrefabTeam.transform.localScale;

		GuiTeam team = null;
		team = goTeam.GetComponent<GuiTeam>();
		if (team != null)
		{
			team.Play(unit);
		}

		return team;
	}
}
