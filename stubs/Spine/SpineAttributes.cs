// Stands in for spine-unity's inspector attributes: [SpineAnimation] marks a string field as naming an animation.
// They only serve the editor.
using System;

namespace Spine.Unity
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SpineAnimation : Attribute
	{
	}
}
