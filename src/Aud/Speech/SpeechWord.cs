/*
 * Holds one scored word: its text, an incorrect text and a weight. SpeechDataPoint averages the
 * weights and multiplies by 100, so a weight of 1 counts as fully correct. Property setters raise
 * change notifications and do nothing while the word is read-only.
 */
using Common.Data.Helpers;
using Newtonsoft.Json;

namespace Common.Data.Aud.Speech
{
    public class SpeechWord : ObservableData
    {
        private string m_text;
        private string m_incorrectText;
        private double m_weight;

        public SpeechWord()
        {
        }

        public SpeechWord(string text, double weight)
        {
            // Writes the fields directly, so the constructor raises no notification and skips the
            // read-only check.
            this.m_text = text;
            this.m_weight = weight;
        }

        public string Text
        {
            get { return this.m_text; }
            set
            {
                if (!IsReadOnly)
                {
                    SetProperty(value, ref this.m_text, nameof(Text));
                }
            }
        }

        public string IncorrectText
        {
            get { return this.m_incorrectText; }
            set
            {
                if (!IsReadOnly)
                {
                    SetProperty(value, ref this.m_incorrectText, nameof(IncorrectText));
                }
            }
        }

        public double Weight
        {
            get { return this.m_weight; }
            set
            {
                if (!IsReadOnly)
                {
                    SetProperty(value, ref this.m_weight, nameof(Weight));
                }
            }
        }
    }
}
