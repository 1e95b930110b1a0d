// Stand-in for the I2 Localization plugin (namespace I2.Loc): src only has `using I2.Loc;` and uses nothing from it.
namespace I2.Loc
{
	/// <summary>Placeholder so that the namespace I2.Loc exists; nothing in src uses a symbol from it.</summary>
	public static class LocalizationPlaceholder
	{
	}
}
