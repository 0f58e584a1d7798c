/*
 * Shows short floating messages: ShowTip stores the text in the static sTip and shows a distinctly
 * named tip window, whose OnShow copies that text and plays a rise-and-fade animation after which
 * the window destroys itself.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UITip : UIWindow
{
	static int instanceCount = 0;
	public static string sTip = string.Empty;

	public Text text;
	public Transform obj;
	public Image image;
	string tip;

	public static void ShowTip(string s, UIShowLevel level = UIShowLevel.Framework)
	{
		sTip = s;
		int i = instanceCount++;
		UIContainer uc = App.UI.GetContainer((int)level);
		App.UI.Show("tip", uc.gameObject, "tip" + i.ToString());


	}

	public static void ShowTip(int i, UIShowLevel level = UIShowLevel.Framework)
	{
		ShowTip(Common.String(i), level);
	}

	public override void OnShow()
	{
		tip = sTip;
        text.text = tip;

		RectTransform rt = (RectTransform)image.transform;
		// The backing image is 50 units wider than the text.
		rt.sizeDelta = new Vector2(text.preferredWidth + 50, rt.sizeDelta.y);

		// Timeline, unaffected by time scale: rise 100 units while fading in over one second, hold
		// for a second, fade out during the third second, then destroy.
		Sequence sequence = DOTween.Sequence();

		obj.localPosition = Vector3.zero;
		sequence.Append(obj.DOLocalMoveY (100, 1));

		// show
		text.GetComponent<CanvasRenderer>().SetAlpha(0.0f);
		text.CrossFadeAlpha(1.0f, 1.0f, true);
		image.GetComponent<CanvasRenderer>().SetAlpha(0.0f);
		image.CrossFadeAlpha(1.0f, 1.0f, true);

		Tween tween = obj.DOLocalMoveY (100, 1);
		sequence.Append(tween);
		tween.onComplete = delegate() {
			text.CrossFadeAlpha(0.0f, 1.0f, true);
			image.CrossFadeAlpha(0.0f, 1.0f, true);
		};

		tween = obj.DOLocalMoveY (100, 1);
		sequence.Append(tween);
		sequence.SetUpdate(true);
		tween.onComplete = delegate() {
			Destroy (gameObject);
		};
	}
}
