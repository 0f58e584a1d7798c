/*
 * Builds dialogs with up to three buttons on a chosen UI container. Each dialog gets a distinct
 * name from a static counter, so several can be open at once. A button is activated only by its
 * Set*Button call, and pressing it hides the dialog and then runs the stored callback. The
 * ShowDialog overloads take text directly or as ids looked up through Common.String.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDialog : UIWindow
{
	static int instanceCount = 0;

	public GameObject btnNegative;
	public GameObject btnNeutral;
	public GameObject btnPositive;
	public TextLocalized textNegative;
	public TextLocalized textNeutral;
	public TextLocalized textPositive;
	public TextLocalized textTitle;
	public TextLocalized textContent;
	public RectTransform background;
    public bool touchHide = false;
	public Image hideImage;

	protected Common.VoidDelegate onBtnNegative;
	protected Common.VoidDelegate onBtnNeutral;
	protected Common.VoidDelegate onBtnPositive;


	public string Title { set {
			textTitle.SetTextRaw(value);
		}
	}
	public string Content { set {
			textContent.SetTextRaw(value);
		}
	}

	public Vector2 BackgroundSize { set {
			SetBackgroundSize(value);
		}
	}
    public bool TouchHide
    {
        set
        {
            touchHide = value;
        }
    }

	/// <summary>
	/// The counter names dialogs "dialog0", "dialog1" and so on.
	/// </summary>
	public static UIDialog CreateDialog(UIShowLevel level = UIShowLevel.Default)
	{
		int i = instanceCount++;
		UIContainer uc = App.UI.GetContainer((int)level);
        return App.UI.Show("dialog", uc.gameObject, "dialog" + i.ToString()) as UIDialog;
	}

	/// <summary>
	/// A null button text leaves that button untouched; an empty string activates it but keeps the
	/// label it already has.
	/// </summary>
	public static UIDialog ShowDialog(string content, string title = "",
		string neg = null, Common.VoidDelegate cbNeg = null,
		string net = null, Common.VoidDelegate cbNet = null,
		string pos = null, Common.VoidDelegate cbPos = null,
		UIShowLevel level = UIShowLevel.Default)
	{
		UIDialog ud = CreateDialog(level);
		ud.Content = content;
		if (title != null && title.Length > 0)
		{
			ud.Title = title;
		}
        
		if (neg != null)
		{
			ud.SetNegativeButton(neg, cbNeg);
		}
		
		if (net != null)
		{
			ud.SetNeutralButton(net, cbNet);
		}
		
		if (pos != null)
		{
			ud.SetPositiveButton(pos, cbPos);
		}
		
		return ud;
	}

	/// <summary>
	/// Ids follow the same rule with numbers: a negative id skips a button, 0 shows it with its
	/// existing label, and a positive id sets the label from Common.String; a title is set only for
	/// ids above 0.
	/// </summary>
	public static UIDialog ShowDialog(int content, int title = -1,
		int neg = -1, Common.VoidDelegate cbNeg = null,
		int net = -1, Common.VoidDelegate cbNet = null,
		int pos = -1, Common.VoidDelegate cbPos = null,
		UIShowLevel level = UIShowLevel.Default)
	{
		UIDialog ud = CreateDialog(level);
		ud.Content = Common.String(content);
		if (title > 0)
		{
			ud.Title = Common.String(title);
		}

		if (neg >= 0)
		{
			ud.SetNegativeButton(neg == 0 ? null : Common.String(neg), cbNeg);
		}
		
		if (net >= 0)
		{
			ud.SetNeutralButton(net == 0 ? null : Common.String(net), cbNet);
		}
		
		if (pos >= 0)
		{
			ud.SetPositiveButton(pos == 0 ? null : Common.String(pos), cbPos);
		}

		return ud;
	}

	/// <summary>
	/// Defaults of 0 show the negative and positive buttons with their existing labels, while the
	/// neutral one is skipped.
	/// </summary>
	public static UIDialog ShowDialog2(int content, int title = -1,
		int neg = 0, Common.VoidDelegate cbNeg = null,
		int pos = 0, Common.VoidDelegate cbPos = null,
		UIShowLevel level = UIShowLevel.Default)
	{
		return ShowDialog(content, title, neg, cbNeg, -1, null, pos, cbPos, level);
	}

	public static UIDialog ShowDialog2(string content, string title = null, 
		string neg = "", Common.VoidDelegate cbNeg = null,
        string pos = "", Common.VoidDelegate cbPos = null,
		UIShowLevel level = UIShowLevel.Default)
	{
		return ShowDialog(content, title, neg, cbNeg, null, null, pos, cbPos, level);
	}

	public static UIDialog ShowDialog1(int content, int title = -1,
		int net = 0, Common.VoidDelegate cbNet = null,
		UIShowLevel level = UIShowLevel.Default)
	{
		return ShowDialog(content, title, -1, null, net, cbNet, -1, null, level);
	}
	
	public static UIDialog ShowDialog1(string content, string title = null, 
		string net = "", Common.VoidDelegate cbNet = null,
		UIShowLevel level = UIShowLevel.Default)
	{
		return ShowDialog(content, title, null, null, net, cbNet, null, null, level);
	}

	public UIDialog SetNegativeButton(string s, Common.VoidDelegate cb)
	{
		btnNegative.SetActive(true);
		if (s != null && s.Length > 0)
		{
			textNegative.SetTextRaw(s);
		}
		onBtnNegative = cb;
		return this;
	}

	public UIDialog SetNegativeButton(int id, Common.VoidDelegate cb)
	{
		return SetNegativeButton(Common.String(id), cb);
	}

	public UIDialog SetNeutralButton(string s, Common.VoidDelegate cb)
	{
		btnNeutral.SetActive(true);
		if (s != null && s.Length > 0)
		{
			textNeutral.SetTextRaw(s);
		}
		onBtnNeutral = cb;
		return this;
	}
	
	public UIDialog SetNeutralButton(int id, Common.VoidDelegate cb)
	{
		return SetNeutralButton(Common.String(id), cb);
	}

	public UIDialog SetPositiveButton(string s, Common.VoidDelegate cb)
	{
		btnPositive.SetActive(true);
		if (s != null && s.Length > 0)
		{
			textPositive.SetTextRaw(s);
		}
		onBtnPositive = cb;
		return this;
	}

	public UIDialog SetPositiveButton(int id, Common.VoidDelegate cb)
	{
		return SetPositiveButton(Common.String(id), cb);
	}

	public UIDialog SetBackgroundSize(Vector2 size)
	{
		background.sizeDelta = size;
		return this;
	}

	/// <summary>
	/// Touch-to-hide makes the overlay fully transparent, otherwise it is half transparent; the
	/// TouchHide property sets only the flag, not this color.
	/// </summary>
	public UIDialog SetTouchHide(bool b)
	{
		touchHide = b;

		Color c = hideImage.color;
		c.a = b ? 0 : 0.5f;
		hideImage.color = c;

		return this;
	}

	/// <summary>
	/// Hide is called before the callback; a missing callback just closes the dialog.
	/// </summary>
	public void OnBtnNegative()
	{
		Hide();
		if (onBtnNegative != null)
		{
			onBtnNegative();
		}
	}

	public void OnBtnNeutral()
	{
		Hide();
		if (onBtnNeutral != null)
		{
			onBtnNeutral();
		}
	}

	public void OnBtnPositive()
	{
		Hide();
		if (onBtnPositive != null)
		{
			onBtnPositive();
		}
	}

    /// <summary>
    /// Closes only when touch-to-hide is on, and no button callback runs.
    /// </summary>
    public void OnBtnHide()
    {
        if (touchHide)
        {
            Hide();
        }
    }
}
