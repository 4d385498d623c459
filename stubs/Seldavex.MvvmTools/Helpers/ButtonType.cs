// Stand-in for the Seldavex.MvvmTools toolkit: only the members Common.Data calls.
using System;
using System.Windows.Documents;

namespace Seldavex.MvvmTools.Helpers.Interfaces
{
    public enum ButtonType
    {
        None,
        OK,
        Cancel,
        Yes,
        Save = Yes,
        No,
        YesAll
    }

    public static class ButtonTypeExtensions
    {
        public static bool IsOK(this ButtonType type)
        {
            return type == ButtonType.OK || type == ButtonType.Yes || type == ButtonType.YesAll;
        }
    }

    public interface IBindableRichTextBoxViewModel
    {
        FlowDocument Document { get; }

        Action TextChanged { get; }
    }
}
