/*
 * Stores one QuickSIN result: the run conditions (ear, levels, list, aided flag, set number,
 * transducer) and the list of sentences. The total Score is recomputed as the sum of sentence
 * scores whenever the list changes or any sentence reports a Score change. Each new Score in turn
 * raises notifications for SnrLoss and Severity. Dispose detaches both sentence listeners. Clone
 * copies the sentences itself when the generic CloneObject result has none.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Common.Data.Aud.Common;
using Common.Data.Helpers;
using Common.Interfaces.Enums;
using Seldavex.MvvmTools.Collections;
using Seldavex.MvvmTools.Helpers.Implementations;
using Newtonsoft.Json;

namespace Common.Data.Aud.QuickSin
{
    public class QuickSinDataPoint : ObservableData, IDisposable, ICloneable
    {
        #region Fields.

        private Earside m_earside;
        private int m_level;
        private int? m_level2;
        private bool m_isAided;
        private string m_listName;
        private double m_score;
        private int? m_setNumber;

        private QuickSinListType m_type;

        /// <summary>
        /// Readonly and exposed through Sentences, so callers change its contents but never replace
        /// the list. Both subscriptions made in the constructor stay attached to it.
        /// </summary>
        private readonly ObservableCollection<QuickSinSentenceData> m_sentences = new ObservableCollection<QuickSinSentenceData>();
        private readonly CollectionElementPropertyObserver<QuickSinSentenceData> m_sentenceDataPropertyObserver;

        private TransducerData m_transducerData;

        #endregion

        public QuickSinDataPoint()
        {
            m_sentences.CollectionChanged += OnSentenceCollectionChanged;
            // Takes the sentence list and OnSentenceDataChanged as its callback.
            m_sentenceDataPropertyObserver =
                new CollectionElementPropertyObserver<QuickSinSentenceData>(m_sentences, OnSentenceDataChanged);
        }

        private void OnSentenceDataChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only Score matters here. ScoreMask changes on a sentence already raise Score there,
            // so they reach this point through that notification.
            switch (args.PropertyName)
            {
                case nameof(QuickSinSentenceData.Score):
                    UpdateScore();
                    break;
            }
        }

        private void OnSentenceCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            UpdateScore();
        }

        #region Public properties.

        public Earside Earside
        {
            get { return m_earside; }
            set { SetProperty(value, ref m_earside); }
        }

        public int Level
        {
            get { return m_level; }
            set { SetProperty(value, ref m_level); }
        }

        public int? Level2
        {
            get { return m_level2; }
            set { SetProperty(value, ref m_level2); }
        }

        public string ListName
        {
            get { return m_listName; }
            set { SetProperty(value, ref m_listName); }
        }

        public bool IsAided
        {
            get { return m_isAided; }
            set { SetProperty(value, ref m_isAided); }
        }

        public QuickSinListType Type
        {
            get { return m_type; }
            set { SetProperty(value, ref m_type); }
        }

        public System.Collections.Generic.IList<QuickSinSentenceData> Sentences
        {
            get { return m_sentences; }
        }

        /// <summary>
        /// Emptying the list already recomputes Score to 0 through the collection event. Score is
        /// then also set to 0 directly.
        /// </summary>
        public void Clear()
        {
            m_sentences.Clear();
            Score = 0;
        }

        [JsonIgnore]
        public double Score
        {
            get { return m_score; }

            set
            {
                if (SetProperty(value, ref m_score))
                {
                    OnPropertyChanged(nameof(SnrLoss));
                    OnPropertyChanged(nameof(Severity));
                }
            }
        }

        private void UpdateScore()
        {
            // Example: sentence scores 5, 4 and 3 give a Score of 12.
            Score = m_sentences.Sum(n => n.Score);
        }

        [JsonIgnore]
        public double SnrLoss
        {
            // Example: a Score of 20 gives 25.5 - 20 = 5.5.
            get { return 25.5 - Score; }
        }

        [JsonIgnore]
        public QuickSinSeverity Severity
        {
            get
            {
                // Bands on SnrLoss: below 3 is Normal, below 7 Mild, below 15 Moderate, and
                // anything else Severe. 5.5 falls in Mild; a Score of 0 gives 25.5, which is
                // Severe.
                var snrLoss = SnrLoss;
                if (snrLoss < 3) return QuickSinSeverity.Normal;
                if (snrLoss < 7) return QuickSinSeverity.Mild;
                return snrLoss < 15 ? QuickSinSeverity.Moderate : QuickSinSeverity.Severe;
            }
        }

        public int? SetNumber
        {
            get { return m_setNumber; }
            set { SetProperty(value, ref m_setNumber); }
        }

        /// <summary>
        /// Gets or sets data structure for transducer.
        /// Property set is ignored, if object is read-only.
        /// </summary>
        [CloneIgnore]
        public TransducerData TransducerData
        {
            get { return m_transducerData; }
            set
            {
                // Among this class's setters, only this one honours the read-only flag.
                if (!m_isReadOnly)
                    SetProperty(value, ref m_transducerData);
            }
        }

        #endregion

        public void Dispose()
        {
            m_sentenceDataPropertyObserver.Dispose();
            m_sentences.CollectionChanged -= OnSentenceCollectionChanged;
        }

        public override object Clone()
        {
            // TransducerData is marked CloneIgnore, so its reference is assigned by hand and
            // shared with the clone.
            var clone = (QuickSinDataPoint)this.CloneObject();
            clone.m_transducerData = m_transducerData;

            // Sentences are copied one by one only when the clone came back with an empty list, so
            // they are not added twice. Each Add raises CollectionChanged on the clone, which
            // recomputes the clone's Score.
            if (m_sentences != null && m_sentences.Count > 0 && clone.m_sentences?.Count == 0)
            {
                foreach (var sentence in m_sentences)
                {
                    clone.m_sentences.Add((QuickSinSentenceData)sentence.CloneObject());
                }
            }

            return clone;
        }
    }
}
