using UnityEngine;
using Evrera;

namespace Game
{
	/// <summary>
	/// Scene of the story cut shown after a stage. ScenePuzzle leaves the stage just played in
	/// stageNum (-1 when none); the cut of that stage plays and, when its animation ends or it
	/// is tapped, the story world follows.
	/// </summary>
	public class SceneEventCut : MonoBehaviour
	{
		public static int stageNum = -1;

		private bool _finished;

		public void Awake()
		{
			_finished = false;

			GameObject asset = AssetBundleManager.instance.loadFromFile<GameObject>(string.Format("eventcut/pref_eventCut_{0}", stageNum));
			if (null == asset)
			{
				_finish();
				return;
			}

			GameObject go = GameObject.Instantiate(asset) as GameObject;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;

			AnimationKeyEvent keyEvent = go.GetComponent<AnimationKeyEvent>();
			if (null == keyEvent)
			{
				keyEvent = go.AddComponent<AnimationKeyEvent>();
			}
			keyEvent.AnimEnd = _finish;

			ButtonForNGUI btnSkip = Finder.findChild<ButtonForNGUI>(go.transform, "btnSkip");
			if (null != btnSkip)
			{
				btnSkip.onMouseClick = _onClickSkip;
			}

			PreLoader.instance.hide();
		}

		private void _onClickSkip(MouseEvent2D evt)
		{
			_finish();
		}

		private void _finish()
		{
			if (_finished)
			{
				return;
			}
			_finished = true;

			stageNum = -1;
			SceneChanger.instance.change(SCENE.STORYWORLD);
		}
	}
}
