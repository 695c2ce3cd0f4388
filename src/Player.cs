/*
 * Drives one combatant in a duel: it holds the User's stats, mirrors HP, stamina and cooldown on
 * sliders, and keeps timed defense, reflect and stun effects that BattleStatus seeds and spell
 * actions overwrite. Init must run first, since Update does nothing while _User is null. DoAttack
 * scales power by reputation and hands off to Attack, which may bounce the hit back onto the
 * caster, applies defense, then runs the spell's MagicStatus actions. Each frame Update counts the
 * effect timers down and, unless stunned, regenerates stamina and refills the cooldown slider. The
 * remaining methods spawn short UI or iTween effects.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class Player : MonoBehaviour
{
    User _User;
    public Player _Target;

    public Text _SpellName;

    public Slider _GHp;
    public Slider _GSt;
    public Slider _GCd;

    public Image _CSt;
    public Image _CCd;

    public GameObject _StartSpell;
    public GameObject _Avatar;
    public GameObject _Wand;

    /// <summary>
    /// Cooldown length in seconds; _GCd holds only the elapsed fraction, so Update multiplies by
    /// this to advance it in seconds.
    /// </summary>
    float _MaxCd = 1f;

    Color _DefColorCd = new Color( 255f / 255f, 200f / 255f, 0 / 255f, 1.0f );
    Color _SwapColorCd1 = new Color( 255f / 255f, 255f / 255f, 0 / 255f, 1.0f );
    Color _SwapColorCd2 = new Color( 128f / 255f, 100f / 255f, 0 / 255f, 1.0f );

    Color _DefColorSt = new Color( 0f / 255f, 220f / 255f, 255f / 255f, 1.0f );
    Color _SwapColorSt1 = new Color( 0f / 255f, 255f / 255f, 255f / 255f, 1.0f );
    Color _SwapColorSt2 = new Color( 0f / 255f, 110f / 255f, 128f / 255f, 1.0f );

    float _StunTime; // stun time in second
    float _DefRate; // def rate 0.0 - 100.0
    /// <summary>
    /// Seconds left on the defense effect; when Update counts it to zero it also zeroes _DefRate.
    /// </summary>
    float _DefTime;
    float _ReflectRate; // reflect rate 0.0 - 100.0
    /// <summary>
    /// Seconds left on the reflect effect; reaching zero in Update also zeroes _ReflectRate.
    /// </summary>
    float _ReflectTime;

    GameObject _CastingObject;

    GameObject _WandObj;

    /// <summary>
    /// Spell id whose casting label is showing; DoClearCasting sets it to -1.
    /// </summary>
    public int casting_id { get; set; }

    [SerializeField]
    Text _CastingName;

    void Start()
    {
        _GCd.value = 1;
    }

    /// <summary>
    /// Refills HP and stamina to their maxima before copying the timed effects from status.
    /// </summary>
    public void Init( User user, BattleStatus status )
    {
        _User = user;
        _User._Stats.hp = _User._Stats.hp_max;
        _User._Stats.st = _User._Stats.st_max;

        UpdateStatus( status );
    }

    public User GetUser() { return _User; }

    /// <summary>
    /// True when stamina covers cost v; stamina 3 with cost 3 still passes.
    /// </summary>
    public bool IsSpell( float v )
    {
        return ( ( _User._Stats.st - v ) >= 0 );
    }

    public void UpdateStatus( BattleStatus status )
    {
        _StunTime = status.stun_time;
        _DefRate = status.def_rate;
        _DefTime = status.def_time;
        _ReflectRate = status.reflect_rate;
        _ReflectTime = status.reflect_time;
    }

    public bool IsStun()
    {
        return ( _StunTime > 0 );
    }

    public bool IsDead()
    {
        return ( _User._Stats.hp <= 0 );
    }

    /// <summary>
    /// Clones the hidden spell-name label at _StartSpell's anchored position, tweens it onto the
    /// template's position over 0.5 s and destroys it after 1 s.
    /// </summary>
    public void DoShowSpell( int id )
    {
        var newPos = _StartSpell.GetComponent<RectTransform>().anchoredPosition;
        GameObject obj = GameObject.Instantiate( _SpellName.gameObject );
        obj.GetComponent<Text>().text = MagicDB.Get( id ).name;
        obj.transform.SetParent( _SpellName.transform.parent );
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.GetComponent<RectTransform>().anchoredPosition = newPos;
        obj.SetActive( true );

        iTween.MoveTo( obj, iTween.Hash( "position", _SpellName.transform.position, "easetype", "EaseOutBack", "time", 0.5f ) );

        GameObject.Destroy( obj, 1.0f );
    }

    /// <summary>
    /// The same id again returns early so the running pulse isn't restarted; a new id replaces the
    /// previous label.
    /// </summary>
    public void DoShowCasting( int id )
    {
        if ( casting_id == id )
        {
            return;
        }

        casting_id = id;

        if ( _CastingObject != null )
        {
            DestroyCastingObject();
        }

        _CastingObject = GameObject.Instantiate<GameObject>( _CastingName.gameObject, _CastingName.transform.parent );
        _CastingObject.GetComponent<Text>().text = string.Format( "Cast {0}", MagicDB.Get( id ).name );
        _CastingObject.transform.localScale = Vector3.zero;
        _CastingObject.SetActive( true );

        StartCoroutine( DoAnimCasting( _CastingObject ) );
    }

    /// <summary>
    /// Pops the label in from scale zero over 0.2 s, then pulses between 0.975 and 1.025 every 0.2
    /// s until the label is destroyed.
    /// </summary>
    IEnumerator DoAnimCasting( GameObject obj )
    {
        iTween.ScaleTo( obj, iTween.Hash( "scale", Vector3.one, "time", 0.2f ) );
        yield return new WaitForSeconds( 0.2f );

        while ( obj != null )
        {
            iTween.ScaleTo( obj, iTween.Hash( "scale", new Vector3( 0.975f, 0.975f, 1.0f ), "time", 0.2f, "easetype", "linear" ) );
            yield return new WaitForSeconds( 0.2f );

            // Checked between the two halves so the coroutine stops as soon as the label is gone.
            if ( obj == null )
            {
                yield break;
            }

            iTween.ScaleTo( obj, iTween.Hash( "scale", new Vector3( 1.025f, 1.025f, 1.0f ), "time", 0.2f, "easetype", "linear" ) );
            yield return new WaitForSeconds( 0.2f );
        }
    }

    public void DoClearCasting()
    {
        if ( _CastingObject == null )
        {
            return;
        }

        casting_id = -1;
        DestroyCastingObject();
    }

    /// <summary>
    /// Destroys at once rather than at frame end, so the old label is gone before its replacement
    /// is created.
    /// </summary>
    void DestroyCastingObject()
    {
        GameObject.DestroyImmediate( _CastingObject );
    }

    /// <summary>
    /// atk is power percent of reputation floored at 125: power 20 with rep 100 gives 20 / 100 *
    /// 125 = 25.
    /// </summary>
    public void DoAttack( float power, List<MagicStatus> action )
    {
        float atk = StatsManager.GetAttack( power, _User.rep );
        Attack( atk, action );
    }

    void Attack( float atk, List<MagicStatus> action )
    {
        Player target = _Target;

        // Range with int arguments returns 0 to 9999, and rates are percentages, so multiplying by
        // 100 matches the scale: a reflect rate of 30 reflects when the roll is under 3000, a 30%
        // chance.
        float rn = UnityEngine.Random.Range( 0, 10000 );
        if ( rn < ( target._ReflectRate * 100.0f ) )
        {
            target = this;
        }

        // Defense removes its percentage of the attack: atk 25 against def 40 deals 15.
        float dmg = StatsManager.GetDamage( atk, target._DefRate );

        // A defense rate above 100 would make damage negative, which DoUpdateHp would turn into
        // healing.
        if ( dmg < 0.0f )
        {
            dmg = 0.0f;
        }

        target.DoUpdateHp( -dmg );

        if ( action != null )
        {
            // The acting side is whichever player is not the target, so on a reflected hit the
            // original target becomes the actor against the caster.
            Player a = ( target == _Target ? this : _Target );

            for ( int i = 0; i < action.Count; ++i )
            {
                action[i].Action( a, target );
            }
        }

        // The shake plays only when damage was actually dealt.
        if ( dmg > 0.0f )
        {
            target.DoHurt();
        }
    }

    public void DoUpdateHp( float v )
    {
        DoSetHp( _User._Stats.hp + v );
    }

    /// <summary>
    /// Clamps HP to the range 0 to hp_max, then shows it on the slider as a fraction of hp_max.
    /// </summary>
    public void DoSetHp( float v )
    {
        _User._Stats.hp = v;
        if ( _User._Stats.hp < 0.0f )
        {
            _User._Stats.hp = 0.0f;
        }
        else if ( _User._Stats.hp > _User._Stats.hp_max )
        {
            _User._Stats.hp = _User._Stats.hp_max;
        }
        _GHp.value = _User._Stats.hp / _User._Stats.hp_max;
    }

    /// <summary>
    /// Adds v, negative to spend and positive to regenerate, clamps to 0 to st_max and updates the
    /// slider fraction.
    /// </summary>
    public void DoUpdateSt( float v )
    {
        _User._Stats.st = _User._Stats.st + v;
        if ( _User._Stats.st < 0.0f )
        {
            _User._Stats.st = 0.0f;
        }
        else if ( _User._Stats.st > _User._Stats.st_max )
        {
            _User._Stats.st = _User._Stats.st_max;
        }
        _GSt.value = _User._Stats.st / _User._Stats.st_max;
    }

    /// <summary>
    /// Starts a new cooldown of v_max seconds by emptying the slider; Update refills it.
    /// </summary>
    public void DoUpdateCd( float v_max )
    {
        _MaxCd = v_max;
        _GCd.value = 0.0f;
    }

    public void DoHurt()
    {
        iTween.ShakePosition( _Avatar, iTween.Hash( "amount", new Vector3( 2f, 2f, 0 ), "time", 0.75f ) );
    }

    public void DoBlinkSt()
    {
        StartCoroutine( BlinkSt() );
    }

    /// <summary>
    /// Two cycles of three colors at 0.05 s each, about 0.3 s in all, ending on the default color.
    /// </summary>
    IEnumerator BlinkSt()
    {
        int i = 0;
        while ( i < 2 )
        {
            {
                _CSt.color = _SwapColorSt1;
                yield return new WaitForSeconds( 0.05f );
                _CSt.color = _SwapColorSt2;
                yield return new WaitForSeconds( 0.05f );
                _CSt.color = _DefColorSt;
                yield return new WaitForSeconds( 0.05f );
            }
            ++i;
        }
    }

    public void DoBlinkCd()
    {
        StartCoroutine( BlinkCd() );
    }

    IEnumerator BlinkCd()
    {
        int i = 0;
        while ( i < 2 )
        {
            {
                _CCd.color = _SwapColorCd1;
                yield return new WaitForSeconds( 0.05f );
                _CCd.color = _SwapColorCd2;
                yield return new WaitForSeconds( 0.05f );
                _CCd.color = _DefColorCd;
                yield return new WaitForSeconds( 0.05f );
            }
            ++i;
        }
    }

    /// <summary>
    /// The defense rate doubles as the chance to resist: def 40 resists when the roll is under
    /// 4000. A stun that lands replaces any stun time left.
    /// </summary>
    public void DoStun( float t )
    {
        float rn = UnityEngine.Random.Range( 0, 10000 );
        if ( rn < _DefRate * 100.0f )
        {
            return;
        }

        _StunTime = t;
    }

    /// <summary>
    /// Overwrites the current defense effect rather than stacking with it.
    /// </summary>
    public void DoDefRate( float rate, float t )
    {
        _DefRate = rate;
        _DefTime = t;
    }

    public void DoReflectRate( float rate, float t )
    {
        _ReflectRate = rate;
        _ReflectTime = t;
    }

    /// <summary>
    /// Resisted on the same defense roll as a stun. Otherwise it hides the held wand (first child
    /// of _Wand), plays the "expel" prefab with a copy of the wand attached at "rot/node", and
    /// after 2 s removes the effect and shows the original wand again.
    /// </summary>
    public void DoExpel()
    {
        float rn = UnityEngine.Random.Range( 0, 10000 );
        if ( rn < _DefRate * 100.0f )
        {
            return;
        }

        _WandObj = _Wand.transform.GetChild( 0 ).gameObject;
        _WandObj.SetActive( false );

        GameObject obj = Instantiate( Resources.Load( "expel" ) ) as GameObject;
        obj.transform.SetParent( _Wand.transform );
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        Transform node = obj.transform.Find( "rot/node" );

        // add wand to expel by clone
        GameObject newWand = GameObject.Instantiate( _WandObj );
        newWand.SetActive( true );

        GameObject objJunk = null;
        // Any object FindPoint returns through objJunk is destroyed before the copy is attached.
        Magic.FindPoint( newWand.transform, ref objJunk );
        if ( objJunk != null )
        {
            GameObject.Destroy( objJunk );
        }

        newWand.transform.SetParent( node );
        newWand.transform.localPosition = Vector3.zero;
        newWand.transform.localScale = Vector3.one;

        StartCoroutine( ExpelEnd( obj, _WandObj ) );
    }

    IEnumerator ExpelEnd( GameObject des, GameObject old )
    {
        yield return new WaitForSeconds( 2.0f );
        GameObject.Destroy( des );
        old.SetActive( true );
    }

    /// <summary>
    /// Effect timers count down even while stunned; only stamina regeneration and the cooldown
    /// refill stop.
    /// </summary>
    void Update()
    {
        if ( _User == null )
        {
            return;
        }

        float v = Time.deltaTime;

        if ( _DefTime > 0 )
        {
            _DefTime -= v;
            if ( _DefTime <= 0 )
            {
                _DefTime = 0;
                _DefRate = 0;
            }
        }

        if ( _ReflectTime > 0 )
        {
            _ReflectTime -= v;
            if ( _ReflectTime <= 0 )
            {
                _ReflectTime = 0;
                _ReflectRate = 0;
            }
        }

        if ( _StunTime > 0 )
        {
            _StunTime -= v;
            if ( _StunTime < 0 )
            {
                _StunTime = 0;
            }
            return;
        }

        // Regenerates 3 stamina per second, so with st_max 10 an empty bar refills in about 3.3 s.
        DoUpdateSt( v * 3 );

        if ( _GCd.value < 1 )
        {
            // Works in seconds: with _MaxCd 2 and value 0.5, vv is 1.0, plus a 0.016 s frame gives
            // 1.016, so the value becomes 0.508.
            float vv = _GCd.value * _MaxCd;
            vv += v;
            if ( vv > _MaxCd )
            {
                vv = _MaxCd;
            }

            _GCd.value = vv / _MaxCd;
        }
    }
}
