/*
 * Keeps a journal entry as a WPF FlowDocument plus a creation date, and serializes the document as
 * RTF bytes through TextData; that property is what JSON and CopyTo carry, while the document
 * itself is skipped. Assigning bytes replaces the document content, and any failure to load them
 * leaves the document empty. Edits are reported through the TextChanged delegate and AddText,
 * which mark the entry modified.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using Common.Data.Helpers;
using Common.Interfaces.Data;
using Seldavex.MvvmTools.Helpers.Implementations;
using Seldavex.MvvmTools.Helpers.Interfaces;
using Common.SuiteTools;
using Newtonsoft.Json;
using System.IO;

namespace Common.Data.Common
{
	public class JournalData : ObservableData, IJournalData, IBindableRichTextBoxViewModel
	{
		protected DateTime m_createDate = DateTime.Now;

		[JsonIgnore]
		public FlowDocument Document { get; } = new FlowDocument();

		public JournalData()
		{ }

		public JournalData(IJournalData journal)
		{
			// Copies from the given journal into this one, so the new instance takes its date and
			// its document content through an RTF round trip.
			journal.CopyTo(this);
		}

		public void CopyTo(IJournalData journal)
		{
			if(journal != null)
			{
				journal.CreateDate = CreateDate;
				journal.TextData = TextData;
			}
		}

		public DateTime CreateDate
		{
			get { return m_createDate; }
			set
			{
				// DateTime equality compares ticks only, so the same clock value with a different
				// Kind counts as unchanged and raises no notification.
				if(value == m_createDate) return;
				// Unspecified values, such as ones parsed without a zone, are taken as local time.
				if (value.Kind == DateTimeKind.Unspecified)
				{
					m_createDate = DateTime.SpecifyKind(value, DateTimeKind.Local);
				}
				else
				{
					m_createDate = value;
				}
				OnPropertyChanged();
			}
		}

		[JsonIgnore]
		public Action TextChanged
		{
			get
			{
				// Each read returns a new delegate that sets both IsModified and HasNewData.
				return () =>
				{
					IsModified = HasNewData = true;
				};
			}
		}

		[JsonIgnore]
		public override bool HasData
		{
			get
			{
				if(Document == null || Document.Blocks.Count == 0) return false;
				// Compares the first and last insertion positions. When they coincide, as with a
				// single empty paragraph, the document counts as having no data.
				var start = Document.ContentStart.GetNextInsertionPosition(LogicalDirection.Forward);
				var end = Document.ContentEnd.GetNextInsertionPosition(LogicalDirection.Backward);

				return start.CompareTo(end) != 0;
			}
		}

		public byte[] TextData
		{
			get
			{
				// Saves the whole document as RTF into memory and copies it out, so every read
				// produces a new array.
				var textRange = new TextRange(Document.ContentStart, Document.ContentEnd);
				using (var stream = new MemoryStream())
				{
					textRange.Save(stream, DataFormats.Rtf);
					var bytes = new byte[stream.Length];
					stream.Position = 0;
					stream.Read(bytes, 0, (int)stream.Length);
					return bytes;
				}
			}
			set
			{
				if (value != null)
				{
					try
					{
						// The bytes are decoded as UTF-8 and passed through the XML sanitizer
						// before being re-encoded; an empty result clears the document.
						var xml = XmlHelper.SanitizeXmlString(Encoding.UTF8.GetString(value));
						if (string.IsNullOrEmpty(xml)) goto clear;
						var bytes = Encoding.UTF8.GetBytes(xml);
						if (bytes.Length == 0) goto clear;
						using (var stream = new MemoryStream(bytes))
						{
							var textRange = new TextRange(Document.ContentStart, Document.ContentEnd);
							// Rewinds the shared stream before each attempt and returns false only
							// when loading throws.
							bool TryLoad(string format)
							{
								try
								{
									stream.Position = 0;
									if (textRange.CanLoad(format)) textRange.Load(stream, format);
									return true;
								} catch (Exception)
								{
								}
								return false;
							}
							if (!TryLoad(DataFormats.Rtf))
							{
								// A failed RTF load logs the original bytes as text, then falls
								// through to clearing the document.
								ErrorLogger.Log("NoahJournal", "Bad RTF format:\n" + Encoding.UTF8.GetString(value));
							}
							else return;
						}
					}
					catch (Exception e)
					{ ErrorLogger.Log("NoahJournal", e); }
				}

				// Reached for null input, empty sanitized text, a failed load or an exception.
				clear:
				Document.Blocks.Clear();
			}
		}

		public virtual void SetText(string text)
		{
			Document.Blocks.Clear();
			AddText(text);
		}

		public virtual void AddText(string text)
		{
			// A null text adds nothing and leaves IsModified untouched, so SetText(null) simply
			// empties the document.
			if (text == null) return;
			Document.Blocks.Add(new Paragraph(new Run(text)));
			IsModified = true;
		}
	}
}
