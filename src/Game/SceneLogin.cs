using Evrera;
using Evrera.Net;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// Scene of the sign-in. The terms window shows while the terms of this version are not agreed,
	/// then the platform window while no login type is stored; each goes on when it closes. A player
	/// who has both goes straight on to the story world, with the character metas that the matches
	/// read loaded as the other scenes load them when absent.
	/// </summary>
	public class SceneLogin : MonoBehaviour {

		public void Start() {
			PreLoader.instance.hide();
			_next(null);
		}

		void _next(BaseModel m) {
			LocalCache.instance.load();
			WindowParam p = new WindowParam();
			p.onClose = _next;
			if (!LocalCache.instance.m.agreedTerms || LocalCache.instance.m.agreedTermsVersion != AppInfo.instance.version)
				WindowsManager.instance.show<UITermsOfUse>("ui/ui_termsOfUse", p);
			else if (LocalCache.instance.m.loginType == LoginType.NONE)
				WindowsManager.instance.show<UISelectPlatform>("ui/ui_selectPlatform", p);
			else if (!CharacterInspector.instance.hasSkillMetas())
				new Http().send("character/meta", "get", res => _next(null));
			else
				SceneChanger.instance.change(SCENE.STORYWORLD, true, false);
		}
	}
}
