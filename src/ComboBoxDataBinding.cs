/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
using MicrolifeHid.Decode;

namespace BPA
{
    class ComboBoxDataBinding
    {
        //建構式
        public ComboBoxDataBinding()
        {
        }
    }
}
