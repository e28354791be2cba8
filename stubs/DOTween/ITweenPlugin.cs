// Stands in for DOTween's DG.Tweening.Plugins.Core: the plug-ins that tween each kind of value. Nothing here
// uses them.
namespace DG.Tweening.Plugins.Core
{
	public interface ITweenPlugin
	{
	}
}
