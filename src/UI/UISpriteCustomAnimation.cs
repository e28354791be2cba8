/*
 * Cycles a UISprite through a list of sprite names, waiting one fixed interval between frames, in
 * a coroutine started by init. With three names it shows 0, 1, 2, then wraps to 0 and repeats. If
 * IsLoop is false at the wrap, the loop stops and the last frame stays shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

// 이미지 애니메이션을 해보자~ 
namespace UI
{
	public class UISpriteCustomAnimation : MonoBehaviour
	{
		public bool IsLoop { get; set; }

		private UISprite _sprite;

		private float _aniTime;	// 전부 같은 애니메이션만 지원 
		private int _aniIndex;

		private List< string > _spriteNames = new List<string>();
		 
		void Awake ()
		{
			_sprite = GetComponent< UISprite >();
		}

		public void init(List<string> spriteNames, float aniTime) {
			_spriteNames = spriteNames;
			_aniTime = aniTime;
			_aniIndex = 0;
			// init always turns looping on, so IsLoop has to be set to false after init to make it
			// stop.
			IsLoop = true;
			// Both calls use the string name, which is what lets StopCoroutine find a run started
			// by an earlier init.
			StopCoroutine("_doAnim");
			StartCoroutine("_doAnim");
		}

		private IEnumerator _doAnim()
		{
			while (true) {
				_sprite.spriteName = _spriteNames[_aniIndex];
				_aniIndex++;
				if (_aniIndex >= _spriteNames.Count) {
					_aniIndex = 0;
					if (!IsLoop) {
						break;
					}
				}
				yield return new WaitForSeconds(_aniTime);
			}
		}
	}
}
