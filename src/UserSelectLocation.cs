/*
 * Exposes one static, writable integer, starting at 1, for program-wide use.
 */
namespace BPA
{
    //建立判斷USA、Taiwan的長期變數 2020-12-22
    public class UserSelectLocation
    {
        public static int USA_Location = 1;
    }
}
