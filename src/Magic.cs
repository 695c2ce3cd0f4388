/*
 * Casts a spell on the object holding this component: Doom rolls success from the spell level,
 * while RemoteDoom uses the id it is given. Spell may first show a cast effect for one second,
 * then DoMagic spawns the spell prefab under the point0 child and passes it to the start callback.
 * OnDoomEvent waits out the spell's time, calls the end callback, destroys the spawned objects and
 * clears _CurEn, which lets IsSpell accept a new spell. Entry 3 also switches the Android
 * flashlight on for its duration.
 */
using UnityEngine;
using System;
using System.Collections;
using MiniJSON;

public class Magic : MonoBehaviour
{
	public bool _IsBack = false;

	private MagicDB.MagicEntry _CurEn = null;
	private GameObject _ObjectCast = null;
	private GameObject _ObjectMagic = null;

	private Action<GameObject> _OnStart = null;
	private Action<GameObject> _OnEnd = null;
	private bool _ForceDestroy = false;

	public bool _BattleMode = false;

	/// <summary>
	/// Success chances out of 10000 per spell level; level 0 gives 30%, and level 10 or higher
	/// always succeeds.
	/// </summary>
	private int[] _Rate = new int[]
	{
		3000,
		4000,
		5000,
		6000,
		7000,
		
		8000,
		8400,
		8800,
		9200,
		9600,
		10000,
	};

	private Player _Player = null;

	AndroidJavaObject _UnityActivity;
	AndroidJavaRunnable _LightOn;
	AndroidJavaRunnable _LightOff;
	bool _IsLightOn = false;

	protected void Start()
	{
		AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		_UnityActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

		_LightOn = new AndroidJavaRunnable(() => {
			AndroidJavaClass FlashLight = new AndroidJavaClass("com.valsatia.utils.FlashLight");
			FlashLight.CallStatic("On", _UnityActivity);
		});

		_LightOff = new AndroidJavaRunnable(() => {
			AndroidJavaClass FlashLight = new AndroidJavaClass("com.valsatia.utils.FlashLight");
			FlashLight.CallStatic("Off", _UnityActivity);
		});
	}

	private void LightOn()
	{
		if(_UnityActivity == null)
		{
			return;
		}
		if(!Main.instance.is_flashlight)
		{
			return;
		}
		_IsLightOn = true;
		_UnityActivity.Call("runOnUiThread", _LightOn);
	}

	private void LightOff()
	{
		if(_UnityActivity == null)
		{
			return;
		}
		// Off acts only after a LightOn that passed its checks, so turning the flashlight setting
		// off mid-spell still switches the light off.
		if(!_IsLightOn)
		{
			return;
		}
		_IsLightOn = false;
		_UnityActivity.Call("runOnUiThread", _LightOff);
	}

	public void Register(Action<GameObject> on_start, Action<GameObject> on_end)
	{
		_OnStart = on_start;
		_OnEnd = on_end;
	}

	private bool CalculateSuccess(int spell_level)
	{
		// Integer Range excludes 10000, so rand is 0..9999; for example, level 2 succeeds when
		// rand < 5000, half the time.
		float rand = UnityEngine.Random.Range(0, 10000);
		if(spell_level >= _Rate.Length)
		{
			spell_level = _Rate.Length - 1;
		}

		return rand < _Rate[spell_level];
	}

	public bool Doom(int spell_id, int spell_level, bool is_cast, Player player)
	{
		if(IsSpell())
		{
			return false;
		}

		_Player = player;
		// A failed roll casts id 0 instead of the requested spell, and false is still returned.
		int id = 0;

		bool success = CalculateSuccess(spell_level);
		if(success)
		{
			id = spell_id;
		}
		this.Spell(id, is_cast);
		return success;
	}

	public void RemoteDoom(int spell_id, bool is_cast, Player player)
	{
		_Player = player;
		this.Spell(spell_id, is_cast);
	}

	public static void FindPoint(Transform ts, ref GameObject point)
	{
		// Depth-first: a child's subtree is searched before the child's own name, and the first
		// match stops the search.
		foreach(Transform t in ts)
		{
			if(t.childCount > 0)
			{
				Magic.FindPoint(t, ref point);
				if(point != null)
				{
					break;
				}
			}
			if(t.name.Equals("point0"))
			{
				point = t.gameObject;
				break;
			}
		}
	}

	private void Spell(int id, bool is_cast)
	{	
		_CurEn = MagicDB.Get(id);
		if(_CurEn == null || _CurEn.prefab == null || _CurEn.prefab.Equals(String.Empty))
		{
			_CurEn = MagicDB.db[0];
		}

		// Only a real cast of a nonzero entry rolls a random delay; below 5000 (about half the
		// time) the cast effect plays and DoMagic runs one second later, otherwise the spell
		// appears at once.
		float delay = 10000;
		if(_CurEn.id > 0 && is_cast)
		{
			delay = UnityEngine.Random.Range(0, delay);
		}

		if(delay < 5000)
		{
			GameObject Point = null;
			FindPoint(this.transform, ref Point);

			_ObjectCast = Instantiate(Resources.Load("Magic/Cast")) as GameObject;
			_ObjectCast.name = "InstanceCast";
			_ObjectCast.transform.SetParent(Point.transform);
			_ObjectCast.transform.localPosition = Vector3.zero;

			if(_IsBack)
			{
				Quaternion er = _ObjectCast.transform.localRotation;
				_ObjectCast.transform.localRotation = Quaternion.Euler(new Vector3(er.eulerAngles.x, er.eulerAngles.y, er.eulerAngles.z + 180));
			}
			this.Invoke("DoMagic", 1);
		}
		else
		{
			DoMagic();
		}
	}

	private void DoMagic()
	{
		GameObject Point = null;
		FindPoint(this.transform, ref Point);

		UnityEngine.Object obj = null;
		if(_BattleMode)
		{
			// In battle mode a prefab with a leading underscore is preferred, with the normal
			// prefab used if none exists.
			obj = Resources.Load("Magic/_" + _CurEn.prefab);
		}
		if(obj == null)
		{
			obj = Resources.Load("Magic/" + _CurEn.prefab);
		}
		_ObjectMagic = UnityEngine.Object.Instantiate(obj) as GameObject;
		MagicBehaviour magic = _ObjectMagic.GetComponent<MagicBehaviour>();
		magic.SetMagicData(_Player, _CurEn);

		_ObjectMagic.name = "Instance" + _CurEn.prefab;
		_ObjectMagic.transform.SetParent(Point.transform);
		_ObjectMagic.transform.localPosition = Vector3.zero;

		if(_IsBack)
		{
			Quaternion er = _ObjectMagic.transform.localRotation;
			_ObjectMagic.transform.localRotation = Quaternion.Euler(new Vector3(er.eulerAngles.x, er.eulerAngles.y, er.eulerAngles.z + 180));
		}

		if(_OnStart != null)
		{
			_OnStart(_ObjectMagic);
		}

		// Timed non-push spells end on their own; push spells wait for TryDestroyMagic, whose
		// flag, if already set, makes this call schedule the end.
		if((_CurEn.time != -1 && !_CurEn.push) || _ForceDestroy)
		{
			StartCoroutine(OnDoomEvent(_OnEnd, false));
		}

		if(_CurEn.id == 3)
		{
			LightOn();
		}
	}

	public bool IsSpell()
	{
		return _CurEn != null;
	}

	public GameObject GetObjectMagic()
	{
		return _ObjectMagic;
	}

	public void TryDestroyMagic(bool immediately = false)
	{
		if(_CurEn != null)
		{
			// Only push spells are released here, and only once; if the magic object isn't spawned
			// yet, the flag set here makes DoMagic start the ending itself.
			if(_CurEn.push && !_ForceDestroy)
			{
				_ForceDestroy = true;
				if(_ObjectMagic != null)
				{
					StartCoroutine(OnDoomEvent(_OnEnd, immediately));
				}
			}
		}
	}

	private IEnumerator OnDoomEvent(Action<GameObject> callback, bool immediately)
	{
		// Example: time 5 with battle_time 2 waits 2 s in battle mode, while immediately waits 0 s
		// in any mode.
		float time = _CurEn.time;

		if(_BattleMode) // 전투 모드이거나 Immediately일 경우 시간 단축
		{
			if(_CurEn.battle_time > 0.0f)
			{
				time = _CurEn.battle_time;
			}
		}

		if(immediately)
		{
			time = 0.0f;
		}

		yield return new WaitForSeconds(time);

		if(_CurEn.id == 3)
		{
			LightOff();
		}

		if(callback != null)
		{
			callback(_ObjectMagic);
		}

		if(_ObjectCast != null)
		{
			Destroy(_ObjectCast);
		}
		if(_ObjectMagic != null)
		{
			Destroy(_ObjectMagic);
		}
		// Clearing _CurEn ends the spell for IsSpell, allowing the next Doom.
		_CurEn = null;
		_ForceDestroy = false;
	}
}
