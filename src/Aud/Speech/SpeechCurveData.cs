/*
 * Keeps a speech curve's data points sorted by ascending presentation level, along with threshold
 * type, word list type and list name, which cannot be changed while the curve is read-only. It
 * also tracks a current point and the level of the last scored point. The collection-changed
 * handler clears these when their points are removed or replaced or when the collection is reset,
 * and then raises change notifications for the masking flags. ExportText turns the curve into
 * tab-separated text. WrScore and SrtScore are plain result holders that can be serialized.
 */
using Common.Interfaces.Enums;
using Newtonsoft.Json;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Threading;
using Common.Data.Aud.Common;

namespace Common.Data.Aud.Speech
{
    [JsonObject]
    public class SpeechCurveData : BaseMaskedAudiometryCurveData<SpeechDataPoint>
    {
        private ThresholdType m_thresholdType;
        private WordListType m_wordListType;
        private string m_listName;

        /// <summary>
        /// Read and written only through CurrentDataPoint. The collection handler clears it when
        /// this point leaves the curve.
        /// </summary>
        private SpeechDataPoint m_currentPoint;

        public SpeechCurveData()
        {
            // Both constructors subscribe, so the handler runs whichever constructor built the
            // curve.
            this.CollectionChanged += OnCollectionChangedEvent;
        }

        internal SpeechCurveData(Dispatcher dispatcher) : base(dispatcher)
        {
            this.CollectionChanged += OnCollectionChangedEvent;
        }

        ~SpeechCurveData()
        {
        }

        /// <summary>
        /// Serialized even though it is private, so the choice survives a save and reload. It holds
        /// a level rather than a point, and readers match it against the points present at that
        /// time. Null means no choice has been made yet.
        /// </summary>
        [JsonProperty]
        private int? LastScoredLevel { get; set; }

        [JsonIgnore]
        public SpeechDataPoint LastScoredDataPoint
        {
            get
            {
                if (!LastScoredLevel.HasValue && (Count > 0))
                {
                    // The Aggregate keeps p2 on a tie, so the last of the equally best points
                    // wins. For example, scores 40, 80 and 80 at levels 30, 40 and 50 give level
                    // 50. This caching in the getter raises no change notification.
                    LastScoredLevel = this.Aggregate((p1, p2) => p1.Score > p2.Score ? p1 : p2)?.Level ?? 0;
                }
                if (!LastScoredLevel.HasValue)
                {
                    return null;
                }
                // Returns null when no point has the cached level.
                return this.FirstOrDefault(p => p.Level == LastScoredLevel);
            }
            set
            {
                // Assigning null or a point at level 0 picks the best-scoring point again; on an
                // empty curve nothing is cached, so the next read picks it from the new points.
                int level = value?.Level ?? 0;
                // Assigning a point whose level is already cached does nothing and raises no
                // notification. A cached null never equals an int, so assigning null still goes
                // through and re-picks the point.
                if (level == LastScoredLevel)
                {
                    return;
                }

                if ((level == 0) && (Count > 0))
                {
                    level = this.Aggregate((p1, p2) => p1.Score > p2.Score ? p1 : p2)?.Level ?? 0;
                }
                // A non-zero level is cached even on an empty curve, and the getter then returns
                // null until a point with that level is added.
                LastScoredLevel = (level == 0) && (Count == 0) ? null : level;
                OnPropertyChanged(nameof(LastScoredDataPoint));
            }
        }

        [JsonIgnore]
        public SpeechDataPoint CurrentDataPoint
        {
            get { return this.m_currentPoint; }
            set
            {
                SetProperty(value, ref this.m_currentPoint, nameof(CurrentDataPoint));
            }
        }

        [JsonIgnore]
        public bool IsBinaural => MaskingSignal == SignalType.None && Earside.IsBinaural();

        /// <summary>
        /// Add and Move do not touch the tracked points. Remove and Replace check each old item.
        /// Reset clears both. Every action except Move then calls OnDataChanged.
        /// </summary>
        private void OnCollectionChangedEvent(object sender, NotifyCollectionChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                    if (args.OldItems != null)
                    {
                        foreach (SpeechDataPoint item in args.OldItems)
                        {
                            if (item == m_currentPoint)
                            {
                                CurrentDataPoint = null;
                            }
                            // Setting null makes the setter pick the best-scoring point again from
                            // the points present when the handler runs. This also happens when
                            // another remaining point shares the removed point's level.
                            if (item.Level == LastScoredLevel)
                            {
                                LastScoredDataPoint = null;
                            }
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    CurrentDataPoint = null;
                    LastScoredDataPoint = null;
                    break;

                default:
                    break;
            }

            // A Move only reorders the points, so which points are masked does not change.
            if (args.Action != NotifyCollectionChangedAction.Move)
            {
                OnDataChanged();
            }
        }

        /// <summary>
        /// Virtual, so subclasses can raise more notifications after the content changes.
        /// Overriders should keep these two notifications.
        /// </summary>
        protected virtual void OnDataChanged()
        {
            OnPropertyChanged(nameof(IsMasked));
            OnPropertyChanged(nameof(HaveMasked));
        }

        public ThresholdType ThresholdType
        {
            get { return this.m_thresholdType; }
            set
            {
                if (!IsReadOnly)
                {
                    SetProperty(value, ref this.m_thresholdType, nameof(ThresholdType));
                }
            }
        }

        public string ListName
        {
            get { return this.m_listName; }
            set
            {
                if (!IsReadOnly)
                {
                    SetProperty(value, ref this.m_listName, nameof(ListName));
                }
            }
        }

        public WordListType WordListType
        {
            get { return this.m_wordListType; }
            set
            {
                if (!IsReadOnly)
                {
                    SetProperty(value, ref this.m_wordListType, nameof(WordListType));
                }
            }
        }

        [JsonIgnore]
        public override bool HaveMasked
        {
            // True when a masking ear side is set, the curve is not binaural, and at least one
            // point has a masking level.
            get
            {
                if (this.m_maskingEarside == Earside.None)
                    return false;
                else
                {
                    if (!IsBinaural)
                        return this.Any(p => p.IsMasked);
                    return false;
                }
            }
        }

        [JsonIgnore]
        public bool IsMasked
        {
            // Requires every point to have a masking level. On an empty curve with a masking ear
            // side that is not binaural, this returns true.
            get
            {
                if (this.m_maskingEarside == Earside.None)
                    return false;
                else
                {
                    if (!IsBinaural)
                        return !this.Any(p => !p.IsMasked);
                    return false;
                }
            }
        }

        public void Add(SpeechDataPoint dataPoint)
        {
            // Inserts before the first point with a strictly higher level, so points with equal
            // levels keep the order in which they were added.
            var point = this.FirstOrDefault(n => n.Level > dataPoint.Level);
            if (point == null)
            {
                base.Add(dataPoint);
            }
            else
            {
                var index = IndexOf(point);
                Insert(index, dataPoint);
            }
        }

        public virtual void SetClone(SpeechCurveData clone)
        {
            // The cast makes the call resolve to the base overload. Without it, the call would
            // resolve to this method and recurse.
            SetClone((BaseAudiometryCurveData<SpeechDataPoint>)clone);
            clone.ThresholdType = this.m_thresholdType;
            // The backing property is copied directly, so there is no re-pick and no notification.
            // The points cloned below carry the same levels, so the cached level finds the copy.
            clone.LastScoredLevel = LastScoredLevel;
            clone.WordListType = WordListType;
            clone.ListName = ListName;
            foreach (var point in this)
            {
                // The compile-time type is SpeechCurveData, so this goes through the level-sorted
                // Add.
                clone.Add((SpeechDataPoint)point.Clone());
            }
        }

        public string ExportText(string label = null)
        {
            // An empty curve returns null and not an empty string. Otherwise the text is a header
            // line with the optional label, a tab and the ear side, then one block per point.
            if (Count == 0)
            {
                return null;
            }
            string data = (label != null ? label + "\t" : string.Empty) + Earside.ToString() + "\n";

            foreach (var point in this)
            {
                data += "\n";
                // Points on a single-sided ear side, or without a masking level, print one level.
                // Other points print the level and the masking level marked L and R. N0 rounds
                // both to whole numbers.
                if(Earside.IsSingleSide() || point.MaskingLevel == null)
                {
                    data += $"{point.Level:N0}dB\t{point.Score:N0}%";
                }
                else
                {
                    data += $"L:{point.Level:N0}dB R:{point.MaskingLevel:N0}dB\t{point.Score:N0}%";
                }
                data += "\n\n";

                // A word with null text prints only its weight as a percent. For example, weight
                // 0.5 prints "50%".
                foreach (var word in point)
                {
                    if (word.Text != null)
                    {
                        data += word.Text + "\t";
                    }
                    data += $"{word.Weight * 100:N0}%\n";
                }
            }

            return data;
        }

        public bool MatchAudioMode(AudioMode audioMode)
        {
            // Equal modes always match. Otherwise the curve matches only when the transducer's
            // RETSPL for the secondary signal is exactly 0. A missing transducer gives null, which
            // does not match.
            if (AudioMode == audioMode)
            {
                return true;
            }
            return TransducerData?.Transducer?.GetRETSPL(SignalType.Secondary) == 0;
        }
    }

    public class WrScore
    {
        /// <summary>
        /// When binaural, the third value is stored as Level2; otherwise it is stored as
        /// MaskingLevel. IsBinaural is derived from Level2, so a binaural score built with a null
        /// level2 reads back as non-binaural.
        /// </summary>
        public WrScore(double level, double score, double? level2 = null, bool isBinaural = false, AudStatus status = AudStatus.Normal)
        {
            Status = status;
            Level = level;
            Score = score;
            if (isBinaural)
            {
                Level2 = level2;
            }
            else
            {
                MaskingLevel = level2;
            }
        }

        /// <summary>
        /// Most setters are private but marked JsonProperty, so Json.NET can still restore them on
        /// load.
        /// </summary>
        [JsonProperty]
        public AudStatus Status { get; private set; }
        [JsonProperty]
        public double Score { get; private set; }
        [JsonProperty]
        public double Level { get; private set; }
        [JsonProperty]
        public double? MaskingLevel { get; private set; }
        [JsonProperty]
        public double? Level2 { get; set; }
        [JsonProperty]
        public WrCalculationMethod Method { get; set; }
        [JsonProperty]
        public int? WordCount { get; set; }

        [JsonIgnore]
        public bool IsBinaural => Level2 != null;
    }

    public class SrtScore
    {
        /// <summary>
        /// Status, Score, Level and MaskingLevel are set only here or by deserialization. Method
        /// and WordCount stay settable afterwards.
        /// </summary>
        public SrtScore(double level, double score, double? maskingLevel = null, AudStatus status = AudStatus.Normal)
        {
            Status = status;
            Level = level;
            Score = score;
            MaskingLevel = maskingLevel;
        }

        [JsonProperty]
        public AudStatus Status { get; private set; }
        [JsonProperty]
        public double Score { get; private set; }
        [JsonProperty]
        public double Level { get; private set; }
        [JsonProperty]
        public double? MaskingLevel { get; private set; }
        [JsonProperty]
        public SrtCalculationMethod Method { get; set; }
        [JsonProperty]
        public int? WordCount { get; set; }
    }
}
