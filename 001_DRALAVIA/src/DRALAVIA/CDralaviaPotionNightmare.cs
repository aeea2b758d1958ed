/*
 * Nightmare potion; adds nothing to CDralaviaPotion and behaves exactly like it.
 */
namespace DRALAVIA
{
	public class CDralaviaPotionNightmare: CDralaviaPotion
	{
	    
	}
}
