/*
 * Declares an empty class with only a parameterless constructor.
 */
namespace BPA
{
    class BpaOldDB
    {
        public BpaOldDB()
        {
        }
    }
}
