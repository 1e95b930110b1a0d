// Stand-in for LWF.Button (LWF renderer): a button instance; event handlers get null for it here (no buttons are shown).
namespace LWF
{
	public class Button
	{
	}
}
