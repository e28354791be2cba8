/*
 * An audience actor that, after each character change, loops one of idle, win or lose, picked at
 * random.
 */
namespace Game {
	using UnityEngine;

	public class AudienceActor : BaseActor {
		private int _nSeedOfRandom;

		protected override void _onAwake() {
			base._onAwake();
			type = "audience";
		}

		public override void change(string strCharacterCode, int[] parts = null) {
			base.change(strCharacterCode, parts);
			_randomAnimate();
		}

		private void _randomAnimate() {
			// A seed from 0 to 99 feeds a second generator, whose next value picks index 0, 1 or
			// 2.
			_nSeedOfRandom = new System.Random().Next(0, 100);
			string[] animationNames = { "idle", "win", "lose" };
			int ranIdx = new System.Random(_nSeedOfRandom).Next(0, animationNames.Length);
			play(animationNames[ranIdx], true, 1f);
		}
	}
}
