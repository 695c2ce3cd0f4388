/*
 * Shows recent chat entries cloned from a hidden template. Start hides the template, draws the
 * stored history, then sets the parent active from IsOnline; UpdateChat adds one entry and drops
 * the oldest beyond five.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIChatView : MonoBehaviour {

	private const int MAX_OBJECT = 5;

	[SerializeField] private GameObject _Template = null;

	private List<GameObject> _Object = new List<GameObject>();

	protected void Start()
	{
		_Template.SetActive(false);

		BuildChat();

		transform.parent.gameObject.SetActive(Main.instance.IsOnline());
	}

	public void Show(bool show)
	{
		gameObject.SetActive(show);
	}

	public void UpdateChat(int user_id, string name, int reputation, int channel, string msg)
	{
		Draw(user_id, name, reputation, channel, msg);

		// Removes one entry per call, which holds the list at five because each call adds exactly
		// one.
		if(_Object.Count > MAX_OBJECT)
		{
			GameObject ob = _Object[0];
			_Object.RemoveAt(0);

			if(ob!=null)
			{
				GameObject.DestroyObject(ob);
			}
		}
	}

	public void BuildChat()
	{
		List<UIChat.ChatData> data = Main.instance.GetChatData();
		int start = 0;
		int total = data.Count;
		if(total > MAX_OBJECT)
		{
			// With 8 stored messages, start is 3, so indices 3 to 7 are drawn.
			start = data.Count - MAX_OBJECT;
		}

		for(int i=start; i<total; i++)
		{
			Draw(data[i].user_id, data[i].name, data[i].reputation, data[i].channel, data[i].message);
		}
	}

	private void Draw(int user_id, string name, int reputation, int channel, string msg)
	{
		_Object.Add( Helper.DrawTemplate(_Template, user_id, name, reputation, channel, msg) );
	}
}
