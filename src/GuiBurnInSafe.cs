/*
 * The burn-in safe screen: a full-screen black panel over the game. GuiOption's burn-in toggle opens
 * and closes it through the base Open and Close; it does not pause the game.
 */
using UnityEngine;

public class GuiBurnInSafe : SingletonUi<GuiBurnInSafe>
{
}
