/*
 * Holds one QuickSIN sentence and which of its words were scored, kept as a bit mask in which bit
 * i marks word i. ScoreMask and Score are two views of the same state. Setting the mask recounts
 * its set bits into Score, and setting Score fills the lowest bits of the mask. IsScored records
 * that scoring has happened, and GetScore is what the word splitter reads for each word.
 */
using Common.Data.Helpers;
using Newtonsoft.Json;

namespace Common.Data.Aud.QuickSin
{
    public partial class QuickSinSentenceData : ObservableData
    {
        private string m_text;
        private bool m_isScored;
        private int m_scoreMask;
        private int m_score;

        public QuickSinSentenceData()
        {
        }

        public QuickSinSentenceData(string text)
        {
            m_text = text;
        }

        public QuickSinSentenceData(QuickSinSentenceData data)
        {
            m_text = data.Text;
            m_isScored = data.IsScored;
            m_scoreMask = data.ScoreMask;
            m_score = data.Score;
        }


        [JsonProperty]
        public string Text
        {
            get { return m_text; }
            // Private setter: Text is fixed after construction, except when set during
            // deserialization through JsonProperty.
            private set { m_text = value; }
        }

        public bool IsScored
        {
            get { return m_isScored; }
            set { SetProperty(value, ref m_isScored); }
        }

        [JsonIgnore]
        public int Score
        {
            get { return m_score; }

            set
            {
                if (Score == value)
                    return;

                m_score = value;

                m_scoreMask = 0;

                // Sets the lowest 'value' bits. For example, a Score of 3 gives mask 0b111 = 7, so
                // the first three words are marked no matter which ones were marked before.
                for (int i = 0, mask = 1; i < value; i++, mask <<= 1)
                    m_scoreMask |= mask;

                OnPropertyChanged(nameof(Score));
                OnPropertyChanged(nameof(ScoreMask));
            }
        }

        public int ScoreMask
        {
            get { return m_scoreMask; }

            set
            {
                if (SetProperty(value, ref m_scoreMask))
                    UpdateScore();
            }
        }

        /// <summary>
        /// Sets or clears bit 'index' through ScoreMask, which recounts Score. For example, mask 5
        /// with SetScore(1, true) becomes 7, with Score 3. The sentence is marked as scored in both
        /// cases.
        /// </summary>
        public void SetScore(int index, bool isScored)
        {
            if (isScored)
                ScoreMask |= (1 << index);

            else
                ScoreMask &= ~(1 << index);

            IsScored = true;
        }

        public bool GetScore(int index)
        {
            return (m_scoreMask & (1 << index)) != 0;
        }

        private void UpdateScore()
        {
            int score = 0;

            // Counts set bits by clearing the lowest one on each pass: 0b1011 takes three passes,
            // giving Score 3.
            for (int mask = m_scoreMask; mask != 0; mask &= mask - 1)
                ++score;

            m_score = score;
            OnPropertyChanged(nameof(Score));
        }


        /// <summary>
        /// Clearing the mask through its setter also resets Score to 0.
        /// </summary>
        public void Clear()
        {
            IsScored = false;
            ScoreMask = 0;
        }

        /// <summary>
        /// Copies only the scoring state, not Text. A null source is ignored.
        /// </summary>
        public void CopyScoreFrom(QuickSinSentenceData data)
        {
            if (data == null)
                return;

            IsScored = data.IsScored;
            ScoreMask = data.ScoreMask;
        }
    }
}
