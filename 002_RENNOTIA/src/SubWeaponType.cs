/*
 * Lists the three sub-weapon kinds: rocket, homing rocket and grenade.
 */
namespace RENNOTIA
{
    public enum SubWeaponType
    {
        Rocket,
        HomingRocket,
        Grenade
    }
}
