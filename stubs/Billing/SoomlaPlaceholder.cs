// Stand-in for the Soomla store plugin (namespace Soomla): src only has `using Soomla;` and uses nothing from it.
namespace Soomla
{
	/// <summary>Placeholder so that the namespace Soomla exists; nothing in src uses a symbol from it.</summary>
	public static class SoomlaPlaceholder
	{
	}
}
