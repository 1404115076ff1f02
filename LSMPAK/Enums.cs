/*
 * On/off settings for lock and security, stored as 0 or 1.
 */
namespace LSMPAK
{
    public enum enumLock : int
    {
        LockOff = 0,
        LockOn = 1,
    }

    public enum enumSecurity : int
    {
        SecurityOff = 0,
        SecurityOn = 1,
    }
}
