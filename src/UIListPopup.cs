/*
 * Uses the list_popup prefab, set before base initialisation starts loading it, and after setup
 * wires its btnHide button to hide the window.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics; //Debug
using UnityEngine;
using UnityEngine.UI;

public class UIListPopup : UIList
{
    protected override void Init()
    {
        listPrefabName = "list_popup";

        base.Init();
    }

    protected override IEnumerator Setup()
    {
        yield return base.Setup();

        Button btn = goList.transform.FindChild("btnHide").GetComponent<Button>();
        btn.onClick.AddListener(Hide);
    }
}
