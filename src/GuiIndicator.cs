/*
 * Declares a SingletonUi panel that adds no members of its own.
 */
using UnityEngine;

public class GuiIndicator : SingletonUi<GuiIndicator>
{
	#region public


	#endregion public
}
