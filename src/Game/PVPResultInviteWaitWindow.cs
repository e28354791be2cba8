using UnityEngine;
using Evrera;

namespace Game
{
	/// <summary>
	/// Waiting for the other players to accept a rematch: the message of param["msg"] and a
	/// Cancel button. The window closes on Cancel, or when the match socket reports that the
	/// rematch was cancelled; either way the opener's onClose runs. An accepted rematch changes
	/// the scene, which takes the window down without it.
	/// </summary>
	public class PVPResultInviteWaitWindow : MonoWindow
	{
		private UILabel _txtValue;
		private ButtonForNGUI _btnCancel;

		protected override void _onAwake()
		{
			base._onAwake();

			_txtValue = Finder.findChild<UILabel>(transform, "txtValue");
			_btnCancel = Finder.findChild<ButtonForNGUI>(transform, "btnCancel");
			_btnCancel.onMouseClick = _onClickCancel;
		}

		public override void init()
		{
			base.init();

			if (null == param)
			{
				param = new WindowParam();
			}

			if (null != param["msg"])
			{
				_txtValue.text = param["msg"].ToString();
			}

			SingletonMonoDispatchObject<SocketPassage>.Instance.AddEventListener("cancel", _onEventSocketCancel);

			_initialized = true;
		}

		private void _onEventSocketCancel(IEvent _event)
		{
			SingletonMonoDispatchObject<SocketPassage>.Instance.RemoveEventListener("cancel", _onEventSocketCancel);
			hide();
		}

		private void _onClickCancel(MouseEvent2D evt)
		{
			SingletonMonoDispatchObject<SocketPassage>.Instance.RemoveEventListener("cancel", _onEventSocketCancel);
			hide();
		}
	}
}
