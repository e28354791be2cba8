// Stands in for NGUI's UIInput: a text field's value, its limits, and its onChange and onSubmit delegates
// (UIInput.current is the field whose delegates run); the label under it shows its value.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public enum Validation
	{
		None,
		LocalName,
	}

	public static UIInput current;

	public Validation validation = Validation.None;
	public int characterLimit = 0;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	string mValue = "";
	string mDefaultText = "";

	public string defaultText
	{
		get { return mDefaultText; }
		set { mDefaultText = value ?? ""; }
	}

	public string value
	{
		get { return mValue; }
		set
		{
			string text = value ?? "";
			if (characterLimit > 0 && text.Length > characterLimit)
				text = text.Substring(0, characterLimit);
			if (mValue == text)
				return;
			mValue = text;
			UILabel[] labels = GetComponentsInChildren<UILabel>(true);
			if (labels.Length > 0)
				labels[0].text = text;
			_execute(onChange);
		}
	}

	public void Submit()
	{
		_execute(onSubmit);
	}

	public void RemoveFocus()
	{
	}

	void _execute(List<EventDelegate> list)
	{
		if (current != null)
			return;
		current = this;
		EventDelegate.Execute(list);
		current = null;
	}
}
