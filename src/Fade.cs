/*
 * Fades a sprite, or a mesh material, to full transparency over _Time seconds after an optional
 * _Delay, keeping the original RGB.
 */
using UnityEngine;

using System;

public class Fade : MonoBehaviour
{
	public float _Delay = 0f;
	public float _Time = 1.0f;	
	
	public string _Use = "sprite";
	private bool complete = false;
	
	private Color _CStart;
	private Color _CEnd;
	
	private float _MaxTime;
	
	void Start()
	{
		// A null or empty _Use counts as sprite; any other value than sprite or mesh leaves the
		// colour untouched.
		if(string.IsNullOrEmpty(_Use) || _Use.Equals("sprite"))
		{
			_CStart = GetComponent<SpriteRenderer>().color;
		}
		else if(_Use.Equals("mesh"))
		{
			_CStart = GetComponent<MeshRenderer>().material.color;
		}
		
		_CEnd = new Color(_CStart.r, _CStart.g, _CStart.b, 0f);
		
		_MaxTime = _Time;
	}
	
	void Update()
	{
		if(this.complete)
		{
			return;
		}
		
		if(_Delay > 0f)
		{
			_Delay -= Time.deltaTime;
		}
		else
		{
			_Time -= Time.deltaTime;
			
			if(_Time < 0f)
			{
				_Time = 0f;
				this.complete = true;
			}
			
			// Example: with _MaxTime 1 and _Time 0.25, t is 0.75, so alpha is a quarter of the
			// start; the clamped last frame reaches zero.
			Color nc = Color.Lerp(_CStart, _CEnd, 1f - (_Time / _MaxTime));
			if(string.IsNullOrEmpty(_Use) || _Use.Equals("sprite"))
			{
				GetComponent<SpriteRenderer>().color = nc;
			}
			else if(_Use.Equals("mesh"))
			{
				GetComponent<MeshRenderer>().material.color = nc;
			}
		}
	}
}
