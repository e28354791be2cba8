// Stands in for DOTween's TweenSettingsExtensions: a tween's ease, id and OnComplete callback, set in a chain.
namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			if (t != null)
				t.easeType = ease;
			return t;
		}

		public static T SetId<T>(this T t, object id) where T : Tween
		{
			if (t != null)
				t.id = id;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null)
				t.onComplete = action;
			return t;
		}
	}
}
