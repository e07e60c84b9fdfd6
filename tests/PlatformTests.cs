// Fade, loading bar, floor banner, pet markers and the camera image effects; the store-specific
// start and the sign-in at the title.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test drives the game with script commands passed to Run, then checks open windows, the text
/// Show prints for a window, private members read by name through Field, and the log that Output
/// collects.
/// </summary>
public class PlatformTests : GameTest
{
	[Fact]
	public void TouchFadesLoadsThenBannersTheFloorAndMarksThePet()
	{
		// The equipped pet is saved before the title is touched, so the stage that the touch loads
		// has a pet for the GuiTeam marker checked further down.
		PetData pet = new PetData { index = 1, equip = 1 };
		Db.petDataList.Add(pet);
		Singleton<UserDataMgr>.Instance.Save();

		Run("wait 1.2", "press GuiTitle OnButton_Touch", "wait 0.3");
		Assert.True(SingletonUi<GuiFade>.Instance.IsOpen());
		List<float> fills = new List<float>();
		// Polls in 0.02-second steps, at most 100 times (2 seconds of game time), until Stage is
		// set. The loading bar's fill is sampled only while the loading window is open.
		for (int i = 0; i < 100 && Stage == null; i++)
		{
			Run("wait 0.02");
			if (SingletonUi<GuiLoading>.Instance.IsOpen())
				fills.Add(Field<UISprite>(SingletonUi<GuiLoading>.Instance, "m_sprPregress").fillAmount);
		}
		// At least one sample strictly between 0 and 1 shows that the bar passed through partial
		// values and did not jump from empty to full.
		Assert.Contains(fills, f => f > 0f && f < 1f);
		Run("wait 0.5");
		Assert.False(SingletonUi<GuiLoading>.Instance.IsOpen());
		Assert.False(SingletonUi<GuiFade>.Instance.IsOpen());
		Assert.Contains("LabelFloor: 1", Show("GuiFloor"));

		GuiTeam team = Object.FindObjectOfType<GuiTeam>();
		Unit unit = Field<Unit>(team, "m_unit");
		// Maps the pet unit's world position to a viewport point with the main camera, then back
		// to world space with the UI camera. The marker must sit exactly there, with z flattened
		// to 0.
		Vector3 at = GameObject.Find("UI Root/Camera").GetComponent<Camera>().ViewportToWorldPoint(Camera.main.WorldToViewportPoint(unit.transform.position));
		Assert.Equal(new Vector3(at.x, at.y, 0f), team.transform.position);

		// Closing help and then waiting 2.5 seconds gives the floor banner time to close by
		// itself.
		Run("press GuiHelp OnButton_Close", "wait 2.5");
		Assert.False(SingletonUi<GuiFloor>.Instance.IsOpen());
		// Sending the pet out of the team must deactivate its marker object.
		Stage.TeamOutPet(Db.petDataList[0]);
		Assert.False(team.gameObject.activeSelf);
	}

	[Fact]
	public void TwirlAndVortexHandTheirDistortionToTheMaterialEachFrame()
	{
		GameObject camera = Camera.main.gameObject;
		TwirlEffect twirl = camera.AddComponent<TwirlEffect>();
		twirl.shader = Shader.Find("Hidden/Twirl");
		VortexEffect vortex = camera.AddComponent<VortexEffect>();
		vortex.shader = Shader.Find("Hidden/Vortex");
		Run("wait 0.1");

		// The material property on ImageEffectBase is non-public, so it is read through
		// reflection. Each call returns the material the effect is currently using.
		Material material(ImageEffectBase effect) => (Material)typeof(ImageEffectBase).GetProperty("material", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(effect);
		// With no settings touched, the twirl's angle reaches the shader as 50 degrees in radians
		// (about 0.8727), compared to 4 decimal places.
		Assert.Equal(50f * Mathf.Deg2Rad, material(twirl).GetFloat("_Angle"), 4);
		Assert.Equal(new Vector4(0.3f, 0.3f, 0f, 0f), material(twirl).GetVector("_Radius"));
		Assert.Equal(new Vector4(0.4f, 0.4f, 0f, 0f), material(vortex).GetVector("_Radius"));
		Assert.Equal(new Vector4(0.5f, 0.5f, 0f, 0f), material(vortex).GetVector("_Center"));

		// A new angle is picked up on a later frame: 90 degrees becomes π/2, about 1.5708.
		vortex.angle = 90f;
		Run("wait 0.05");
		Assert.Equal(Mathf.PI / 2f, material(vortex).GetFloat("_Angle"), 4);
	}

	[Fact]
	public void EachStoreStartsItsOwnBillingAndSignIn()
	{
		// Each case gives the platform, the store, the sign-in log line expected (null means none
		// at all) and the billing log line expected.
		foreach ((RuntimePlatform platform, AppDef.EStore store, string signIn, string billing) in new[] {
			(RuntimePlatform.Android, AppDef.EStore.GOOGLE, "[Games] signed in", "[Billing] initialized with 6 products"),
			(RuntimePlatform.Android, AppDef.EStore.SAMSUNG, null, "[Billing] initialized with 6 products"),
			(RuntimePlatform.Android, AppDef.EStore.ONE, "[Games] signed in", "[Billing] store connected"),
			(RuntimePlatform.IPhonePlayer, AppDef.EStore.GOOGLE, "[GameCenter] signed in", "[Billing] initialized with 5 products") })
		{
			// Records where the log ends, so that only the text written by this boot is checked.
			int start = Output.GetStringBuilder().Length;
			Boot(platform, store);
			string started = Output.ToString().Substring(start);
			Assert.Contains(billing, started);
			// Splitting on "[Billing]" gives one more part than there are occurrences. For
			// example, "a[Billing]b" gives 2 parts, so 1 occurrence. Billing must start exactly
			// once per boot.
			Assert.Equal(1, started.Split("[Billing]").Length - 1);
			if (signIn == null)
				Assert.DoesNotContain("signed in", started);
			else
				Assert.Contains(signIn, started);
			Assert.Equal("1.0.0", Singleton<UserDataMgr>.Instance.m_version);
		}
	}
}
