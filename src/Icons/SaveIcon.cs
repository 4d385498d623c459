using System.Windows.Controls;

namespace Common.Icons
{
    /// <summary>
    /// Placeholder for the suite's save icon: a blank control.
    /// </summary>
    public class SaveIcon : Control
    {
    }
}
