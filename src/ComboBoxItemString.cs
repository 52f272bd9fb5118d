/*
 * Wraps one settable string as a combo box item.
 */
namespace BPA
{
    //下拉式橫向選單專屬物件
    public class ComboBoxItemString
    {
        public string ValueString { get; set; }
    }
}
