/*
 * Holds the caster and spell entry that Magic passes in, and hands any AudioSource on the prefab
 * to the shared sound manager, releasing that sound again when this object is destroyed.
 */
using UnityEngine;
using System;
using MiniJSON;

public class MagicBehaviour : MonoBehaviour
{
	public class MagicData
	{
		public Player player;
		public MagicDB.MagicEntry en;
	}

	private GameObject _SoundObject;

	private MagicData _MagicData = null;
	public MagicData magic_data
	{
		get { return _MagicData; }
	}

    public GameObject[] _Child;
    public GameObject[] _Shield;

	public void SetMagicData(Player player, MagicDB.MagicEntry en)
	{
		_MagicData = new MagicData(){player = player, en = en};
	}

	void Start()
	{
		AudioSource audio = GetComponent<AudioSource>();
		if(audio != null)
		{
			_SoundObject = Main.instance.Sound().AddSound(audio);
			Destroy(audio);
		}
	}

	private void OnDestroy()
	{
		// Only a sound handed over in Start is released.
		if(_SoundObject != null)
		{
			Main.instance.Sound().DestroySound(_SoundObject);
		}
	}
}
