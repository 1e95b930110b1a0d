// Stand-in for UnityEngine.NotConvertedAttribute (Unity engine, Flash-export era): a marker with no effect.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public sealed class NotConvertedAttribute : Attribute
	{
	}
}
