/*
 * Makes a UI button part of a press-and-drag magic gesture. Pressing any such button broadcasts a
 * down event that puts every button into gesture mode, so sliding onto other buttons adds them
 * too. Each button adds itself once per gesture: it enlarges its image, emits an add event
 * carrying itself, plays a sound and spawns a tinted particle effect. Releasing broadcasts an up
 * event on which every button restores its image and clears its flags.
 */
using System;
using System.Diagnostics; //Debug
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonMagic : MonoBehaviour
{
    public Transform image;

    /// <summary>
    /// Picks the sound effect and the particle colour, so it must lie within 0 to 2 to index
    /// magicColors.
    /// </summary>
    public int Index
    {
        get
        {
            return Common.StringGetIndex(name);
        }
    }
    Vector3 oldScale;
    private void Add()
    {
        // The added flag stops a button being counted twice when the pointer re-enters it during
        // the same gesture.
        if (!added)
        {
            image.localScale = Vector3.one * 1.5f;
            Common.EmitEvent("button_magic_add", this);
            added = true;

            int i = Index;
            App.Sound.PlayEffect(1006 + i);

            Vector3 pos = Utility2d.GetPosition(transform);
            ParticleSystem ps = GameBase.active.CreateCell<ParticleSystem>("magicBtn", pos.x, pos.y);
            var main = ps.main;
            main.startColor = magicColors[i];
        }
    }

    Color[] magicColors = new Color[]{
        new Color(255 / 255f, 0, 9 / 255f),
        new Color(0, 255 / 255f, 97 / 255f),
        new Color(171 / 255f, 255 / 255f, 255 / 255f),
    };

    private void OnPointerDown(PointerEventData eventData)
    {
        Common.EmitEvent("button_magic_down");
        Add();
    }
    private void OnPointerEnter(PointerEventData eventData)
    {
        if (usingMagic)
        {
            Add();
        }
    }
    private void OnPointerUp(PointerEventData eventData)
    {
        Common.EmitEvent("button_magic_up");
    }

    private bool usingMagic;
    private bool added;
    private void OnButtonMagicDown(object p)
    {
        usingMagic = true;
    }
    private void OnButtonMagicUp(object p)
    {
        image.localScale = Vector3.one;
        added = false;
        usingMagic = false;
    }

    private void Awake()
    {
        EventTriggerListener e = EventTriggerListener.Get(gameObject);
        e.onPointerDown = OnPointerDown;
        e.onPointerEnter = OnPointerEnter;
        e.onPointerUp = OnPointerUp;
        oldScale = transform.localScale;
        if (!image) image = transform;

        Common.OnEvent("button_magic_up", OnButtonMagicUp);
        Common.OnEvent("button_magic_down", OnButtonMagicDown);
    }

    private void OnDestroy()
    {
        Common.OffEvent("button_magic_up", OnButtonMagicUp);
        Common.OffEvent("button_magic_down", OnButtonMagicDown);
    }
}
