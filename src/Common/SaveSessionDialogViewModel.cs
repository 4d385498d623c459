/*
 * View model for a save prompt with Save, No and Cancel buttons, a localized title, question text
 * and a save icon. It also exposes two flags, ShowNewSession and NewSession, for binding.
 */
using System.Windows;
using Common.Data.Common.Views;
using Common.Icons;
using Common.SuiteTools;
using Seldavex.MvvmTools.Helpers.Implementations;
using Seldavex.MvvmTools.Helpers.Interfaces;

namespace Common.Data.Common
{
	public class SaveSessionDialogViewModel : BaseDialogViewModel
	{
		private string   m_text;
		private bool m_showNewSession;
		private bool     m_newSession;

		public SaveSessionDialogViewModel(string text, bool showNewSession, string title = null)
		{
			m_showNewSession = showNewSession;
			// The title is the localized Save_Data string, followed by ": " and the given title
			// only when that title is non-empty.
			Title = SuiteProps.ResourceString("Save_Data") + (!string.IsNullOrEmpty(title) ? ": " + title : string.Empty);
			Text = text;
			Icon = new SaveIcon();
			// Replaces whatever default buttons the base class set up.
			Buttons.Clear();
			Buttons.Add(new DialogButton(ButtonType.Save));
			Buttons.Add(new DialogButton(ButtonType.No));
			Buttons.Add(new DialogButton(ButtonType.Cancel));
		}

		/// <summary>
		/// Chooses the unsaved-data question or the plain question resource by askUnsaved, then
		/// forwards to the text constructor.
		/// </summary>
		public SaveSessionDialogViewModel(bool askUnsaved, bool showNewSession, string title = null) : this(SuiteProps.ResourceString(askUnsaved ? "Save_Data_Unsaved_Question" : "Save_Data_Question"), showNewSession, title) { }

		public string Text
		{
			get { return m_text; }
			set { SetProperty(value, ref m_text); }
		}

		public bool ShowNewSession
		{
			get { return m_showNewSession; }
			set { SetProperty(value, ref m_showNewSession); }
		}

		public bool NewSession
		{
			get { return m_newSession; }
			set { SetProperty(value, ref m_newSession); }
		}

		protected override FrameworkElement GenerateView()
		{
			return new SaveSessionDialogView(this);
		}
	}
}
