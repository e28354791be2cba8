// Stands in for NGUI's EventDelegate: a callback held in the lists of buttons, inputs and tweens (onClick,
// onSubmit, onFinished …), run in order by Execute; a one-shot delegate leaves its list after it runs.
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;
	public bool oneShot = false;

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	public bool Execute()
	{
		if (mCallback == null)
			return false;
		mCallback();
		return true;
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
			return mCallback == null;
		if (obj is Callback)
			return mCallback == (Callback)obj;
		EventDelegate del = obj as EventDelegate;
		return del != null && mCallback == del.mCallback;
	}

	public override int GetHashCode()
	{
		return 0;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del == null)
			{
				++i;
				continue;
			}

			try
			{
				del.Execute();
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
			}

			if (i >= list.Count)
				break;
			if (list[i] != del)
				continue;
			if (del.oneShot)
				list.RemoveAt(i);
			else
				++i;
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, callback, false);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null)
			return null;
		for (int i = 0; i < list.Count; ++i)
		{
			EventDelegate del = list[i];
			if (del != null && del.Equals(callback))
				return del;
		}
		EventDelegate ed = new EventDelegate(callback);
		ed.oneShot = oneShot;
		list.Add(ed);
		return ed;
	}
}
