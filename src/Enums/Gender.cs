/*
 * Unknown comes first, so it is the enum's default value.
 */
namespace Common.Data.Enums
{
    public enum Gender
    {
        Unknown,
        Male,
        Female
    }
}
