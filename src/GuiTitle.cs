/*
 * Shows the title screen and ignores touches for the first second. After that, a touch starts a
 * fade that opens the loading screen at the midpoint and switches to the game stage when it ends.
 */
using UnityEngine;
using System.Collections;

// <summary>
// GuiTitle
// </summary>
public class GuiTitle : SingletonUi<GuiTitle> {
	#region Member Variable
	[SerializeField]
	private UILabel m_labelTouch = null;
	private bool m_enableTouch = false;
	#endregion

	#region Member Function
	private void Start() {
		m_labelTouch.gameObject.SetActive( false );

		StartCoroutine( WaitEnableTouch( true ) );
	}
	private IEnumerator WaitEnableTouch( bool enable ) {
		yield return new WaitForSeconds( 1 );
		m_labelTouch.gameObject.SetActive( true );
		m_enableTouch = enable;
	}
	public void OnButton_Touch() {
		if( m_enableTouch ) {
			SingletonUi<GuiFade>.Instance.Open();
			// The callbacks are passed by name, so these strings must keep matching OnFinishFadeIn
			// and OnFinishFadeOut.
			SingletonUi<GuiFade>.Instance.Play( gameObject, "OnFinishFadeIn", "OnFinishFadeOut" );
		}
	}
	private void OnFinishFadeIn() {
		SingletonUi<GuiLoading>.Instance.Open();
		SingletonUi<GuiLoading>.Instance.Pregress( 0f );
	}
	private void OnFinishFadeOut() {
		SingletonMono<StageMgr>.Instance.ChangeStage( EStage.Game );
	}
	#endregion
}
