/*
 * Holds the scored words for one presentation level. The score is either a fixed value or the mean
 * word weight times 100. Changes to the words or to the fixed score raise a Score notification,
 * and setters do nothing while the point is read-only.
 */
using Common.Data.Helpers;
using Common.Interfaces.Enums;
using Newtonsoft.Json;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.Serialization;

namespace Common.Data.Aud.Speech
{
    public class SpeechDataPoint : AsyncObservableDataCollection<SpeechWord>
    {
        private int m_level;
        private int? m_maskingLevel;
        private double? m_fixedScore;
        private int? m_fixedWordCount;
        private AudStatus m_status;

        public SpeechDataPoint()
        {
            this.CollectionChanged += OnCollectionChangedEvent;
        }

        public int Level
        {
            get { return this.m_level; }
            set { if(!IsReadOnly) SetProperty(value, ref this.m_level, nameof(Level)); }
        }

        public int? MaskingLevel
        {
            get { return this.m_maskingLevel; }
            set
            {
                // IsMasked is re-announced only when the masking level actually changed.
                if (!IsReadOnly && SetProperty(value, ref this.m_maskingLevel, nameof(MaskingLevel)))
                {
                    OnPropertyChanged(nameof(IsMasked));
                }
            }
        }

        [JsonIgnore]
        public bool IsMasked => this.m_maskingLevel.HasValue;

        public AudStatus Status
        {
            get { return this.m_status; }
            set { if (!IsReadOnly) SetProperty(value, ref this.m_status, nameof(Status)); }
        }

        public double Score => GetScore();

        public bool HasScore()
        {
            return FixedScore.HasValue || Count > 0;
        }

        public double GetScore()
        {
            if (FixedScore.HasValue)
                return FixedScore.Value;
            if (Count == 0)
                return 0;
            // For example, weights 1, 0, 0.5 and 1 give 2.5 / 4 × 100 = 62.5.
            return this.Sum(n => n.Weight) / Count * 100.0;
        }

        public double? FixedScore
        {
            get { return this.m_fixedScore; }
            set
            {
                if (!IsReadOnly && SetProperty(value, ref this.m_fixedScore, nameof(FixedScore)))
                {
                    if (!this.m_fixedScore.HasValue)
                    {
                        // Clearing the fixed score also clears its word count, so the counts fall
                        // back to the word list.
                        FixedWordCount = null;
                    }
                    UpdateScore();
                }
            }
        }

        public int? FixedWordCount
        {
            get { return this.m_fixedWordCount; }
            set { if (!IsReadOnly) SetProperty(value, ref this.m_fixedWordCount, nameof(FixedWordCount)); }
        }

        /// <summary>
        /// Returns null when a fixed score has no word count. GetCount instead uses 100 in that
        /// case.
        /// </summary>
        public int? GetRealCount()
        {

            if (!FixedScore.HasValue)
                return Count;
            return FixedWordCount;
        }

        public int GetCount()
        {
            if (!FixedScore.HasValue)
                return Count;
            return FixedWordCount ?? 100;
        }

        public int GetCorrectCount()
        {
            // For example, a fixed score of 62.5 with 25 words gives 15.625, which rounds to 16.
            // With no word count, 62.5 of 100 rounds away from zero to 63.
            return (int)System.Math.Round(GetScore() / 100 * GetCount(), System.MidpointRounding.AwayFromZero);
        }

        private void OnCollectionChangedEvent(object sender, NotifyCollectionChangedEventArgs args)
        {
            UpdateScore();
        }

        public void UpdateScore()
        {
            OnPropertyChanged(nameof(Score));
        }

        [OnDeserialized]
        public void OnDeserialized(StreamingContext context)
        {
            if (GetCount() == 0)
            {
                Status = AudStatus.Unknown;
            }
        }
    }
}
