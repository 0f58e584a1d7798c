/*
 * Declares a window type that adds nothing to UIWindow.
 */
using System.Diagnostics; //Debug
using UnityEngine;
using UnityEngine.EventSystems;

public class UIGamepad : UIWindow
{

}
