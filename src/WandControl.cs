/*
 * Abstract touch controller that tilts the wand's Root child while the player drags and turns it
 * back on release. DragBegin records the start point, and Drag reads the clamped offset from
 * GetDiff. DragEnd resets the tilt. In move-control mode, DragEnd also picks the release direction
 * once the return rotation ends and casts the spell bound to that direction. Button presses reach
 * subclasses only outside move-control mode.
 */
using UnityEngine;

/**
 Touch 컨트롤러
 */
public abstract class WandControl: MonoBehaviour {
	public	GameObject				_Wand;						//연결된 컨트롤러 오브젝트
	GameObject						_ControlWand;				//Wand 오브젝트
	Magic							_Magic;						//파티클 매직

	public	int						_TouchUseCount;				//이 컨트롤을 터치한 횟수, MoveControlMode 때는 사용되지 않았다.

	bool							_IsMoveControl;				//이 터치 컨트롤을 사용할 것인지 , 사용할 경우 Drag가 끝날 때 주문이 시전된다.
	Vector3							_DiffPos							=	Vector2.zero;
	Vector3							_StartPos							=	Vector2.zero;
	public	int						_LastCMDUse							=	-1;					//마지막으로 사용된 커맨드, move_control의 SkillID

	public abstract void DoStart();
	public abstract void DoButtonDown();
	public abstract void DoButtonUp();
	public abstract void DoSpell( int cmd, int spell_id );
	public abstract void OnDragBegin();
	public abstract void OnDrag();
	public abstract void OnDragEnd();

	public GameObject control_wand { get { return _ControlWand; } }
	public Magic magic		{		get { return _Magic; }	}
	public int	last_cmd_use {		get { return _LastCMDUse; }	}

	public void MoveControlMode( bool set ) {
		_IsMoveControl	=	set;
	}
	public bool GetMoveControlMode() {
		return _IsMoveControl;
	}

	void Start () {
		// _Wand must have a child named Root that carries Magic; DoStart runs after these lookups
		// so subclasses can use control_wand and magic.
		_ControlWand	=	_Wand.transform.Find( "Root" ).gameObject;
		_Magic		=	_ControlWand.GetComponent<Magic>();

		DoStart();
	}
	public Vector3 GetScreenPos() {
		return	new Vector3( Input.mousePosition.x, Input.mousePosition.y, 1 );
	}

	public void DragBegin() {
		_StartPos	=	Camera.main.ScreenToWorldPoint( GetScreenPos() );

		// Removing the iTween component cancels a return rotation still running from the previous
		// release, so it does not fight the tilt set in Drag.
		iTween tween	=	_ControlWand.GetComponent<iTween>();
		if ( tween != null ) {
			Destroy( tween );
		}
		OnDragBegin();
	}

	/*
	Wand에서 손을 뗄 때 , Wand의 회전을 원래대로 되돌린다.
	MoveControl 모드일 때는 회전이 끝난 후 드래그 방향으로 시전 판정을 한다.
	 */
	public void DragEnd () {
		if ( _IsMoveControl ) {
			// The direction is read before _StartPos is reset below; normalizing turns a diagonal
			// like (1,1) into (0.71,0.71), which matches no direction.
			Vector3	dir	=	GetDiff();
			dir			=	dir.normalized;

			// iTween calls DuelControl by name on this object with dir once the 0.25 second
			// rotation ends.
			iTween.RotateTo(_ControlWand, iTween.Hash("rotation", Vector3.zero,  "time", 0.25f, "easetype", "easeOutSine", "oncomplete", "DuelControl", "oncompleteparams", dir, "oncompletetarget", base.gameObject ));
		}else {
			iTween.RotateTo(_ControlWand, iTween.Hash("rotation", Vector3.zero) );
		}

		_StartPos			=	Vector2.zero;
		_DiffPos			=	Vector2.zero;

		OnDragEnd();
	}

	public void ButtonDown() {
		if ( !_IsMoveControl ) {
			_TouchUseCount++;
			DoButtonDown();
		}
	}
	public void ButtonUp() {
		if ( !_IsMoveControl ) {
			DoButtonUp();
		}
	}

	/*
	드래그한 거리에 따라 Controller의 Wand를 기울이기 위하여 20배의 Fact를 준다.
	 */
	public void Drag (){
		Vector3		diff	=	GetDiff();

		// Because diff is clamped to -1..1, the tilt is at most 20 degrees per axis.
		float rot_x = diff.y * 20;
		float rot_z	= diff.x * 20 * -1;

		_ControlWand.transform.localRotation	=	Quaternion.Euler ( new Vector3(rot_x, 0,rot_z) );
		OnDrag();
	}

	/*
	localRotation의 흔들림을 대략적으로 시전주문에 반영합니다. -1 ~ 1 사이를 넘지 않는 범위에서 파악합니다.
	 */
	public Vector2 GetDiff () {
		Vector3		d_v		=	Camera.main.ScreenToWorldPoint( GetScreenPos() );
		_DiffPos			=	d_v - _StartPos;

		// A world offset of 0.03 gives 0.6; an offset of 0.1 gives 2, clamped to 1.
		Vector3 r	= _DiffPos * 20;
		r.x			=	r.x > 1? 1: r.x;
		r.x			=	r.x < -1? -1: r.x;

		r.y			=	r.y > 1? 1: r.y;
		r.y			=	r.y < -1? -1: r.y;
		return	r;
	}

	/*
	위/아래/좌/우를 확인하여 어떤것인지 판단하고, 0 ~ 3 의 값을 가진 int 값을 넘김, 해당 없으면 -1
	 */
	public int GetDirSpellIndex( Vector3 r ) {
		float	absx	=	Mathf.Abs( r.x );
		float	absy	=	Mathf.Abs( r.y );

		// The x axis is tested first, so (0.9, 0.9) returns 3.
		if( absx >= 0.85f ) {
			if ( r.x > 0 ) {
				return	3;
			}else{
				return	2;
			}
		}else if ( absy >= 0.85f ) {
			if ( r.y > 0 ) {
				return	0;
			}else {
				return	1;
			}
		}
		return	-1;
	}
	/*
	DragEnd() 에서 사용하게 되는 메소드로 , 현재는 손을 뗐을 때 , move_control에 등록된 스킬로 시전을 한다.
	DragEnd() 에서 RotationTo 가 끝난 이후 이 메소드는 실행된다.
	 */
	private void DuelControl( Vector3 r ) {
		int	spellindex	=	GetDirSpellIndex( r );

		if ( spellindex >= 0 ) {
			User	user	=	Main.instance._User;
			// Only a positive id in that slot casts.
			if ( user.move_control[spellindex] > 0 ) {
				_LastCMDUse		=	spellindex;
				DoSpell( spellindex, user.move_control[spellindex] );
			}
		}
	}
}
