/*
 * Lists the six enemy states that Squad reads and sets for its members.
 */
namespace RENNOTIA.Squad
{
    public enum EnemyState
    {
        Available,
        Dead,
        Forming,
        Formation,
        Kamikaze,
        Static
    }
}
