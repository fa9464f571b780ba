// Stand-in for NGUI's EventDelegate: a callback in a list; Execute runs the list and drops the one-shot entries.
// A prefab wires a handler by target + methodName (what NGUI serialises); Execute then calls that method.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	public Callback callback;
	public bool oneShot;
	public MonoBehaviour target;
	public string methodName;

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot = false)
	{
		if (list == null || callback == null) return null;
		foreach (EventDelegate d in list)
			if (d.callback == callback) return d;
		EventDelegate ed = new EventDelegate { callback = callback, oneShot = oneShot };
		list.Add(ed);
		return ed;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate d = list[i];
			if (d.callback != null) d.callback();
			else if (d.target != null) d.target.GetType().GetMethod(d.methodName).Invoke(d.target, null);
			if (i >= list.Count) break;
			if (list[i] != d) continue;
			if (d.oneShot) list.RemoveAt(i);
			else i++;
		}
	}
}
