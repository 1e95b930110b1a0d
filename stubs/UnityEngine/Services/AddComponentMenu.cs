// Stand-in for UnityEngine.AddComponentMenu (Unity engine): an editor-menu attribute; it only carries its text.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class AddComponentMenu : Attribute
	{
		public string componentMenu { get; private set; }

		public AddComponentMenu(string menuName) {
			componentMenu = menuName;
		}
	}
}
