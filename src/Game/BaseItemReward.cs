using UnityEngine;
using Evrera;
using Evrera.Net;

namespace Game {
	/// <summary>
	/// Reward marker over a stage of the story map, taken from ItemRewardPool. param carries the
	/// stage and the goods; setRewardItem draws the goods' icon and whether the reward is the one
	/// of the current stage.
	/// </summary>
	public class BaseItemReward : MonoObject {
		private BaseModel _param;
		private UISprite _spIcon;
		private GameObject _objComplete;
		private GameObject _scrollView;

		protected override void _onAwake() {
			base._onAwake();

			_param = new BaseModel();
			_spIcon = Finder.findChild<UISprite>(transform, "spIcon");
			_objComplete = Finder.findChild(transform, "complete").gameObject;
		}

		public BaseModel param {
			get { return _param; }
			set { _param = value; }
		}

		public void setRewardItem(bool complete, GameObject scrollView) {
			_scrollView = scrollView;

			if (null != _param["goodsType"]) {
				MCsvItem item = ProductInspector.instance.findItemRow(_param["goodsType"].ToString());
				if (null != item) {
					_spIcon.spriteName = item.imgcode;
				}
			}

			_objComplete.SetActive(complete);
			gameObject.SetActive(true);
		}
	}
}
