// Stand-in for UnityEngine.NotRenamedAttribute (Unity engine, Flash-export era): a marker with no effect.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public sealed class NotRenamedAttribute : Attribute
	{
	}
}
