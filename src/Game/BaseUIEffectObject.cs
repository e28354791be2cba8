using UnityEngine;

/// <summary>
/// Base UI effect object.
/// </summary>
namespace Game
{
	/// <summary>
	/// Base for on-screen skill effects. Show and Stop do nothing by default, and Show ignores
	/// _endPos unless overridden.
	/// </summary>
	public abstract class BaseUIEffectObject : MonoDispatchObject, IUIEffectObject, IEventDispatcher
	{
		/// <summary>
		/// 최종 위치.
		/// </summary>
		protected Vector3 m_endPos;

		protected BaseUIEffectObject(){}

		/// <summary>
		/// 연출을 실행한다.
		/// </summary>
		/// <param name="_endPos">최종 UI 위치.</param>
		public virtual void Show( Vector3 _endPos )
		{
		}

		/// <summary>
		/// 연출을 정지한다.
		/// </summary>
		public virtual void Stop()
		{

		}
	}
}
