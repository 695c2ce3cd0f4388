/*
 * Starts a vibration when the object starts, if vibration is enabled, using a default pattern when
 * none is set, and cancels it on destroy.
 */
using UnityEngine;

public class VibrateBehaviour: MonoBehaviour {
	public	long[]				_VibratePattern;
	public	bool				_VibrateOneShot					=	true;

	/*
	진동을 시작합니다.
	 */
	void	Start () {
		if ( Main.instance.is_vibrate ) {
			if ( _VibratePattern == null || _VibratePattern.Length <= 0 ) {
				_VibratePattern	=	new long[] {
					0, 100, 100, 100, 500
				};
			}
			Main.instance.DoVibrate( _VibratePattern, _VibrateOneShot? -1: 0 );
		}
	}

	/*
	이 오브젝트가 제거될 때 , 진동도 제거합니다.
	 */
	void	OnDestroy () {
		Main.instance.DoVibrateCancel();
	}
}
