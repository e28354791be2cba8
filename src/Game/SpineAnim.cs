using UnityEngine;
using Spine.Unity;

namespace Game
{
	/// <summary>
	/// Spine actor whose skeleton data is loaded by asset name at run time (the boss of a boss
	/// stage), played by animation name.
	/// </summary>
	public class SpineAnim : MonoBehaviour
	{
		private SkeletonAnimation _skeletonAnimation;

		public SkeletonAnimation skeletonAnimation
		{
			get
			{
				if (null == _skeletonAnimation)
				{
					_skeletonAnimation = GetComponent<SkeletonAnimation>();
					if (null == _skeletonAnimation)
					{
						_skeletonAnimation = gameObject.AddComponent<SkeletonAnimation>();
					}
				}
				return _skeletonAnimation;
			}
		}

		/// <summary>
		/// Takes the skeleton data from the asset bundle by its path and rebuilds the skeleton.
		/// </summary>
		public void load_legacy(string _assetUri)
		{
			SkeletonDataAsset dataAsset = AssetBundleManager.instance.loadFromFile<SkeletonDataAsset>(_assetUri);
			if (null == dataAsset)
			{
				MonoConsole.warnning(new object[]{ "404 not found", _assetUri });
				return;
			}

			skeletonAnimation.skeletonDataAsset = dataAsset;
			skeletonAnimation.Initialize(true);
		}

		public void play(string _animName, bool _loop)
		{
			if (null == skeletonAnimation.state)
			{
				return;
			}

			skeletonAnimation.state.SetAnimation(0, _animName, _loop);
		}
	}
}
