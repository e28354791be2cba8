/*
 * Base for pooled actors. On awake it finds the child Spine skeleton, mirrors it by negating its x
 * scale, finds the picture frame and starts with an empty param model. play, change and equip pass
 * the Spine object to the avatar system, and isMine is forwarded to the picture frame.
 */
namespace Game {
	using Evrera;
	using UnityEngine;
	using DG.Tweening;

	public class BaseActor : MonoButton {
		protected Spine.Unity.SkeletonAnimation _spine;
		public ProfilePictureFrame _pictureFrame;
		public string type;

		private bool _isMine;
		private Evrera.Net.BaseModel _m;

		protected override void _onAwake() {
			base._onAwake();

			type = "base";

			_spine = Finder.findChild<Spine.Unity.SkeletonAnimation>(transform, "spine");
			_spine.transform.localScale = new Vector3(-_spine.transform.localScale.x, _spine.transform.localScale.y, _spine.transform.localScale.z);
			_pictureFrame = Finder.findChild<ProfilePictureFrame>(transform, "pictureFrame");
			_m = new Evrera.Net.BaseModel();
		}

		public Evrera.Net.BaseModel param {
			get { return _m; }
			set { _m = value; }
		}

		public void setPic(string strMid, string strUrl) {
			_pictureFrame.setPic(strMid, strUrl);
		}

		public virtual void play(string strAnimationName, bool isLoop = true, float fSpeed = 1f) {
			Character.AvatarSystem.instance.play(_spine.gameObject, strAnimationName, isLoop, fSpeed);
		}

		public virtual void change(string strCharacterCode, int[] parts = null) {
			var find = CharacterInspector.instance.findCharacter(strCharacterCode);
			// An unknown character code leaves the current look and sorting unchanged.
			if (find == null) {
				return;
			}

			Character.AvatarSystem.instance.change(_spine.gameObject, strCharacterCode, true);
			Character.AvatarSystem.instance.equip(_spine.gameObject, parts);
            // After each change, sorting goes back to order 0 on the Default layer.
            _spine.GetComponent<MeshRenderer>().sortingOrder = 0;			
            _spine.GetComponent<MeshRenderer>().sortingLayerName = "Default";
		}

		public bool isMine {
			get { return _isMine; }
			set {
				_isMine = value;
				_pictureFrame.isMine = value;
			}
		}

		public void jump(Vector3 dest) {
			// Tweens to dest over 0.5 seconds, using the current world y plus 0.6 as the jump
			// power, so a higher actor jumps higher.
			transform.DOJump(dest, transform.position.y + 0.6f, 0, 0.5f);
		}
	}
}
