using System.Windows.Controls;

namespace BPA
{
    /// <summary>
    /// The note cell of the readings list: a TextBox that Window1.OnTargetUpdated recognises as
    /// the editor of its row's note.
    /// </summary>
    public class CustomTextBox : TextBox
    {
    }
}
