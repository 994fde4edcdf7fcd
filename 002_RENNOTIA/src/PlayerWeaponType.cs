/*
 * Lists the four player weapon kinds, with Standard at zero.
 */
namespace RENNOTIA
{
    public enum PlayerWeaponType
    {
        Standard,
        Wave,
        Laser,
        Lightning
    }
}
