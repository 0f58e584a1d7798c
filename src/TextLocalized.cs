// Localised label: renders the lang table's text textId (with format args) into the Text beside it.
using UnityEngine;
using UnityEngine.UI;

public class TextLocalized : MonoBehaviour
{
	public string textId = string.Empty;
	object[] args;
	Text text;

	Text Label
	{
		get { if (!text) text = GetComponent<Text>(); return text; }
	}

	void OnEnable()
	{
		UpdateText();
	}

	public void SetText(int id)
	{
		SetText(id.ToString());
	}

	public void SetText(string id)
	{
		textId = id;
		args = null;
		UpdateText();
	}

	// Plain text; with textId cleared UpdateText leaves it as is.
	public void SetTextRaw(string s)
	{
		textId = string.Empty;
		args = null;
		Label.text = s;
	}

	public void SetTextFormat(params object[] a)
	{
		args = a;
		UpdateText();
	}

	public void SetTextFormatId(int id, params object[] a)
	{
		textId = id.ToString();
		SetTextFormat(a);
	}

	public void UpdateText()
	{
		if (string.IsNullOrEmpty(textId)) return;
		string s = Common.String(textId);
		Label.text = args != null && args.Length > 0 ? string.Format(s, args) : s;
	}
}
