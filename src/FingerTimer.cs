using UnityEngine;

public class FingerTimer : MonoBehaviour {
	public delegate void __onLimit();
	public __onLimit onLimit;

	GameObject _guage; // 게이지 바
	Vector3 _originGuageScale; // 원본 게이지의 크기
	readonly float _fLimitSec = 2;
	float _fStartingTime;

	bool _isInit = false;
	bool _isActive = false;
	
	// awake
	public void Awake() {
		// Guards the setup so it runs only once even if Awake is called again.
		if(_isInit) { return; }

		_guage = Finder.findChild(transform, "Guage").gameObject;
		_originGuageScale = _guage.transform.localScale;

		_isInit = true;
	}

	// 타이머 개시!
	public void startTimer(Vector3 posWorld) {
		move (posWorld);
		gameObject.SetActive (true);

		_fStartingTime = Time.time;
		_isActive = true;
	}

	// 이동한다
	public void move(Vector3 posWorld) {
		// Placed one unit above the target and keeps its own z.
		transform.position = new Vector3(posWorld.x, posWorld.y+1, transform.position.z);
	}

	// 갱신
	public void Update() {
		if(_isInit == false || _isActive == false)
			return;

		// 한계값을 초과하면 게임 오버
		if(_fStartingTime+_fLimitSec < Time.time) {
			if(onLimit != null)
				onLimit ();
			
			_isActive = false;
			hide ();
			return;
		}

		// 캐릭터 조작이 없는 채로 시간이 지나면 게이지가 차오르도록 한다.
		_updateGuage ( (Time.time - _fStartingTime) / _fLimitSec );
	}

	// 게이지 업데이트
	void _updateGuage( float fRatio ) {
		// The ratio grows from 0 to 1 over 2 seconds. At 0.5 s the gauge is 0.25 of its original
		// width.
		_guage.transform.localScale = new Vector3 (_originGuageScale.x * fRatio, _originGuageScale.y, _originGuageScale.z);
	}

	// 이제 그만...
	public void hide() {
		_isActive = false;
		gameObject.SetActive(false);
	}
}
