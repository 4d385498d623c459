// Stand-in for the Seldavex.MvvmTools toolkit: only the members Common.Data calls.
using System.Windows;
using System.Windows.Controls;
using Seldavex.MvvmTools.Helpers.Interfaces;

namespace Seldavex.MvvmTools.Helpers.Implementations
{
    public class DialogButton
    {
        public DialogButton(ButtonType type)
        {
            Type = type;
        }

        public ButtonType Type { get; }
    }

    public abstract class BaseDialogViewModel : PropertyChangeHelper
    {
        private string m_title;
        private object m_icon;

        public string Title
        {
            get => m_title;
            set => SetProperty(value, ref m_title);
        }

        public object Icon
        {
            get => m_icon;
            set => SetProperty(value, ref m_icon);
        }

        public System.Collections.ObjectModel.ObservableCollection<DialogButton> Buttons { get; } =
            new System.Collections.ObjectModel.ObservableCollection<DialogButton>
            {
                new DialogButton(ButtonType.OK),
                new DialogButton(ButtonType.Cancel)
            };

        public ButtonType Result { get; set; } = ButtonType.Cancel;

        protected abstract FrameworkElement GenerateView();

        internal FrameworkElement CreateView() => GenerateView();
    }

    public class DialogService
    {
        public ButtonType ShowDialog(BaseDialogViewModel viewModel)
        {
            var window = new Window
            {
                Title = viewModel.Title,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize
            };
            var owner = Application.Current?.MainWindow;
            if (owner != null && owner != window)
            {
                window.Owner = owner;
            }

            var buttonPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            var hasDefault = false;
            foreach (var dialogButton in viewModel.Buttons)
            {
                var type = dialogButton.Type;
                var button = new Button
                {
                    Content = type.ToString(),
                    Margin = new Thickness(4),
                    MinWidth = 75,
                    IsCancel = type == ButtonType.Cancel
                };
                if (!hasDefault && type.IsOK())
                {
                    button.IsDefault = true;
                    hasDefault = true;
                }
                button.Click += (sender, e) =>
                {
                    viewModel.Result = type;
                    window.Close();
                };
                buttonPanel.Children.Add(button);
            }

            var dock = new DockPanel();
            DockPanel.SetDock(buttonPanel, Dock.Bottom);
            dock.Children.Add(buttonPanel);
            dock.Children.Add(viewModel.CreateView());
            window.Content = dock;

            viewModel.Result = ButtonType.Cancel;
            window.ShowDialog();
            return viewModel.Result;
        }
    }
}
