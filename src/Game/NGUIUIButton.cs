using UnityEngine;
using System;

namespace Game
{
	/// <summary>
	/// NGUI용 button 을 위한 클래스
	/// NGUI 버튼 클릭이벤트를 만들기 위해 UIButton 컴포넌트에 = > 도우미 클래스를 변환하여 사용
	/// 
	/// 사용 시 NGUI Button component에 이 컴포넌트를 달면 된다. 
	/// 편하게 사용하려면, NGUI Button component를 이 컴포넌트로 바꿔서 쓰는 게 좋다.
	/// ex) NGUIUIButton : UIButton -> NGUIUIButton : UIButton 
	///                           
	/// </summary>
	public class NGUIUIButton : MonoDispatchObject
	{
		protected UIButton m_button;

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Game.NGUIUIButton"/> enable.
		/// </summary>
		/// <value><c>true</c> if enable; otherwise, <c>false</c>.</value>
		public bool enable
		{
			get{return m_button.isEnabled;}
			set{m_button.isEnabled = value;}
		}
		
		#region Private
		
		/// <summary>
		/// Initialize this instance.
		/// override to initialize
		/// </summary>
		protected override void _onAwake()
		{
			base._onAwake ();

			// Expects a UIButton on the same GameObject; without one, the next lines throw.
			m_button = GetComponent<UIButton>();
			
			EventDelegate onClickDelegate = new EventDelegate(onClickButton);
			// Skips adding when an equal delegate is already registered, so a click dispatches
			// once.
			if(!m_button.onClick.Contains(onClickDelegate))
				m_button.onClick.Add(onClickDelegate);
		}
		
		protected override void _onDestroy()
		{
			if(m_button != null)
			{
				// Clears every onClick delegate on the button, including ones added elsewhere.
				if(m_button.onClick != null)
					m_button.onClick.Clear();	
			}
			
			base._onDestroy ();
		}

		protected virtual void onClickButton()
		{
			DispatchEvent (new BaseEvent("selected", this));
		}
		
		#endregion
	}
}
