/*
 * Code-behind for a view; the second constructor sets the data context before the content is
 * built.
 */
using System.Windows.Controls;

namespace Common.Data.Common.Views
{
    public partial class SaveSessionDialogView : UserControl
    {
        public SaveSessionDialogView()
        {
            InitializeComponent();
        }

        public SaveSessionDialogView(object context)
        {
            DataContext = context;
            InitializeComponent();
        }
    }
}
