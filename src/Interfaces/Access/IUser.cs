/*
 * Memberless user type that IDatabase's SaveUser and DeleteUser take.
 */
namespace Common.Interfaces.Access
{
    public interface IUser
    {
    }
}
