/*
 * Derives a word-recognition result from a speech curve: a level and score chosen by one of three
 * methods (highest score, first point reaching a target score, or linear interpolation to the
 * target). The CurveData setter subscribes to the curve's collection changes and to property
 * changes of each point. Any such change, or a change of method or target score, reruns
 * CalculateWr. That run clears Score, Level, Level2 and MaskingLevel, then picks a point or an
 * interpolated level. SetWr fills the values and builds a WrScore, which is copied onto the curve
 * when the curve is not read-only. Dispose removes both subscriptions.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Common.Data.Aud;
using Common.Data.Aud.Speech;
using Common.Data.Aud.WordRecognition;
using Common.Interfaces.Enums;
using Seldavex.MvvmTools.Collections;
using Seldavex.MvvmTools.Helpers.Implementations;

namespace Common.Data.Helpers.Calc
{
    public class WrCalculator : PropertyChangeHelper, IDisposable
    {
        #region Variables

        private WordRecognitionCurveData m_curveData;
        private double? m_level;
        private double? m_level2;
        private double? m_maskingLevel;
        private double? m_score;
        private WrScore m_wrScore;
        /// <summary>
        /// With the parameterless constructor the calculator uses the First method and a target
        /// score of 50 until these are changed.
        /// </summary>
        private WrCalculationMethod m_wrCalculationMethod = WrCalculationMethod.First;
        private double m_wrCalculationScore = 50;
        private CollectionElementPropertyObserver<SpeechDataPoint> m_observer;

        #endregion

        #region Constructor

        public WrCalculator() { }

        /// <summary>
        /// Method and score are written to the fields, not the properties, so they trigger no
        /// calculation themselves. Assigning a non-null curve to CurveData runs the calculation
        /// once.
        /// </summary>
        public WrCalculator(WrCalculationMethod method, double calcScore, WordRecognitionCurveData curve = null)
        {
            m_wrCalculationMethod = method;
            m_wrCalculationScore = calcScore;
            CurveData = curve;
        }

        #endregion

        #region Public members

        public WrCalculationMethod WrCalculationMethod
        {
            get { return m_wrCalculationMethod; }
            set
            {
                // Recalculates only when SetProperty reports a real change.
                if (SetProperty(value, ref m_wrCalculationMethod))
                {
                    CalculateWr();
                }
            }
        }

        public double WrCalculationScore
        {
            get { return m_wrCalculationScore; }
            set
            {
                if (SetProperty(value, ref m_wrCalculationScore))
                {
                    CalculateWr();
                }
            }
        }

        public double? Level
        {
            get { return m_level; }
            private set
            {
                // The equality test runs before the range check, so assigning 130 while Level is
                // already null still raises notifications. Any value below 0 or above 120 is
                // stored as null.
                if (m_level != value)
                {
                    if (value.HasValue)
                    {
                        if (value.Value < 0)
                            value = null;
                        else if (value.Value > 120)
                            value = null;
                    }
                    m_level = value;
                    OnPropertyChanged("Level");
                    OnPropertyChanged("Score");
                }
            }
        }

        public double? Score
        {
            get { return m_score; }
            set
            {
                SetProperty(value, ref m_score);
            }
        }

        /// <summary>
        /// Computed on every read. It is Ok when Score and Level are both set. Otherwise it is
        /// Missing for a null or empty curve, then the status of the first point that is not
        /// like-valid, else Missing. Example: with First, a curve of valid points where none
        /// reaches the target leaves Level null and yields Missing.
        /// </summary>
        public AudStatus Status
        {
            get
            {
                if (Score.HasValue && Level.HasValue)
                {
                    return AudStatus.Ok;
                }
                if (CurveData == null || CurveData.Count == 0)
                {
                    return AudStatus.Missing;
                }
                // Get first point that is not valid
                var point = CurveData.FirstOrDefault(p => !p.Status.IsLikeValid());
                if (point != null)
                {
                    return point.Status;
                }
                return AudStatus.Missing;
            }
        }

        public double? Level2
        {
            get { return m_level2; }
            // Uses the same 0 to 120 filtering as Level. It receives the second level of a
            // binaural curve.
            private set
            {
                if (m_level2 != value)
                {
                    if (value.HasValue)
                    {
                        if (value.Value < 0)
                            value = null;
                        else if (value.Value > 120)
                            value = null;
                    }
                    m_level2 = value;
                    OnPropertyChanged("Level2");
                }
            }
        }

        public double? MaskingLevel
        {
            get { return m_maskingLevel; }
            // Uses the same filtering. IsMasked is derived from this field, so both names are
            // notified.
            private set
            {
                if (m_maskingLevel != value)
                {
                    if (value.HasValue)
                    {
                        if (value.Value < 0)
                            value = null;
                        else if (value.Value > 120)
                            value = null;
                    }
                    m_maskingLevel = value;
                    OnPropertyChanged("MaskingLevel");
                    OnPropertyChanged("IsMasked");
                }
            }
        }

        public bool IsMasked
        {
            get { return m_maskingLevel.HasValue; }
        }

        public WordRecognitionCurveData CurveData
        {
            get { return m_curveData; }
            set
            {
                // The old observer is disposed and the old curve's handler removed before the
                // field changes, so a replaced curve no longer triggers recalculation. A new
                // non-null curve gets both subscriptions, while assigning null leaves none.
                if (value != m_curveData)
                {
                    if (m_observer != null)
                    {
                        m_observer.Dispose();
                        m_observer = null;
                    }
                    if (m_curveData != null)
                    {
                        m_curveData.CollectionChanged -= OnCurveCollectionChanged;
                    }
                    m_curveData = value;
                    if (m_curveData != null)
                    {
                        m_curveData.CollectionChanged += OnCurveCollectionChanged;
                        m_observer = new CollectionElementPropertyObserver<SpeechDataPoint>(CurveData, OnSpeechPointPropertyChanged);
                    }
                    CalculateWr();
                    OnPropertyChanged("CurveData");
                }
            }
        }

        private void OnSpeechPointPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only these point properties rerun the calculation; changes to any other property are
            // ignored.
            switch (args.PropertyName)
            {
                case "Count":
                case "Score":
                case "Level":
                case "MaskingLevel":
                case "Status":
                    CalculateWr();
                    break;
            }
        }
        
        private void OnCurveCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            CalculateWr();
        }

        private void SetWr(SpeechDataPoint point)
        {
            // A null point sets nothing, so Score and Level stay as cleared by
            // CalculateWrInternal.
            if (point != null)
            {
                var score = point.Score;
                var level = point.Level;
                double? level2 = point.MaskingLevel;
                SetWr(score, level, level2, point.GetRealCount(), CurveData.IsBinaural);
            }
        }

        private void SetWr(double score, double level, double? level2, int? wordCount, bool isBinaural = false)
        {
            Score = score;
            Level = level;
            // For a binaural curve the third value is stored as Level2; otherwise it is stored as
            // MaskingLevel.
            if (isBinaural)
                Level2 = level2;
            else
                MaskingLevel = level2;
            // Status is read here, after Score and Level were assigned. It is Ok unless the range
            // check turned Level into null.
            WrScore = new WrScore(level, score, level2, isBinaural, Status)
            {
                Method = m_wrCalculationMethod,
                WordCount = wordCount
            };
        }

        public WrScore WrScore
        {
            get { return m_wrScore; }
            set
            {
                // The result is pushed to the curve only when it changed and the curve accepts
                // writes.
                if (SetProperty(value, ref m_wrScore))
                {
                    if (m_curveData != null && !m_curveData.IsReadOnly)
                    {
                        m_curveData.WrScore = m_wrScore;
                    }
                }
            }
        }

        private void CalculateWr()
        {
            CalculateWrInternal();
            // Status has no backing field, so its notification is raised after every calculation.
            OnPropertyChanged("Status");
        }
        private void CalculateWrInternal()
        {
            // Clearing first means every early return, and every method that finds no point,
            // leaves no values from the previous curve state.
            MaskingLevel = null;
            Level2 = null;
            Level = null;
            Score = null;
            if (m_curveData == null)
            {
                return;
            }
            var method = WrCalculationMethod;
            // Binaural curves are never interpolated; they fall back to Max.
            if(m_curveData.IsBinaural && method == WrCalculationMethod.Interpolate)
            {
                // Force Max for binaural
                method = WrCalculationMethod.Max;
            }
            switch (method)
            {
                case WrCalculationMethod.Max:
                    {
                        SpeechDataPoint max = null;
                        foreach (var point in m_curveData)
                        {
                            if (point.Status.IsLikeValid())
                            {
                                // The strict comparison keeps the earliest point among equal
                                // highest scores. Points that are not like-valid are skipped, and
                                // if none is valid, max stays null.
                                if (max == null || point.Score > max.Score)
                                    max = point;
                            }
                        }
                        SetWr(max);
                        break;
                    }
                case WrCalculationMethod.First:
                    {
                        // Get first sample with max score
                        var point = CurveData.FirstOrDefault(p => p.Status.IsLikeValid() && p.Score >= WrCalculationScore);
                        SetWr(point);
                        break;
                    }
                case WrCalculationMethod.Interpolate:
                    {
                        if (CurveData == null || CurveData.Count == 0)
                            return;

                        // Count includes invalid points. A single point gives a result only if it
                        // is like-valid and its score equals the target exactly.
                        if (CurveData.Count == 1)
                        {
                            var point = CurveData.First();
                            if (point.Status.IsLikeValid() && point.Score == WrCalculationScore)
                            {
                                SetWr(point);
                            }

                            // No need to check further - there is no curve
                            return;
                        }

                        // Get the two points that are around our desired wr result
                        SpeechDataPoint p1 = null, p2 = null;
                        double? s1 = null, s2 = null;
                        foreach (var point in CurveData)
                        {
                            if (!point.Status.IsLikeValid() || !point.HasScore())
                                continue;

                            // Walks valid-like scored points as a sliding pair (p1, p2) until the
                            // target score is met exactly or passed.
                            if (p1 == null)
                            {
                                // The first scored point is checked for an exact hit here; every
                                // later point is checked through s2 below.
                                p1 = point;
                                if (p1.HasScore())
                                {
                                    s1 = p1.Score;
                                    if (s1 == WrCalculationScore)
                                    {
                                        SetWr(s1.Value, p1.Level, p1.MaskingLevel,
                                            p1.GetRealCount(), false);
                                        return;
                                    }
                                }
                            }
                            else if (p2 == null)
                            {
                                p2 = point;
                                if (p2.HasScore())
                                    s2 = p2.Score;
                            }
                            else
                            {
                                // Shifts the pair forward, so p1 and s1 always hold the previous
                                // scored point and p2 and s2 the current one.
                                p1 = p2;
                                p2 = point;
                                s1 = s2;
                                if (p2.HasScore())
                                    s2 = p2.Score;
                            }

                            // Before p2 exists, s2 is null, and lifted comparisons with null are
                            // false. So the loop neither returns nor breaks while only p1 is set.
                            if (s2 == WrCalculationScore)
                            {
                                SetWr(s2.Value, p2.Level, p2.MaskingLevel,
                                    p2.GetRealCount(), false);
                                return;
                            }
                            // The list is ascending so we exit at first point after the desired score                        
                            if (s2 > WrCalculationScore)
                                break;
                        }
                        // Only a pair on both sides of the target gives a result; no level is
                        // extrapolated.
                        if (p1 != null && p2 != null && s1.HasValue && s2.HasValue &&
                            (s1.Value - WrCalculationScore) * (s2.Value - WrCalculationScore) < 0)
                        {
                            // Get within range
                            var ratio = (p2.Level - p1.Level) / (s2.Value - s1.Value);
                            // Example: p1 at level 30 scoring 40 and p2 at level 40 scoring 60,
                            // with target 50, give a ratio of 10 / 20 = 0.5. The level is then 0.5
                            // × (50 − 40) + 30 = 35.
                            var level = ratio * (WrCalculationScore - s1.Value) + p1.Level;
                            // A level at or beyond 0 or 120 gives no result. The word count is the
                            // sum of both points only when both counts are known, and the masking
                            // level is taken from p1.
                            if (level > 0 && level < 120)
                            {
                                SetWr(WrCalculationScore, level, p1.MaskingLevel,
                                    p1.GetRealCount().HasValue && p2.GetRealCount().HasValue ? p1.GetRealCount() + p2.GetRealCount() : null,
                                    false);       
                            }
                        }
                        break;
                    }
            }
        }
        #endregion

        #region IDisposable Implementation

        /// <summary>
        /// Detaches from the curve without clearing the field, so CurveData still returns the last
        /// curve.
        /// </summary>
        public void Dispose()
        {
            if (m_observer != null)
            {
                m_observer.Dispose();
                m_observer = null;
            }
            if (m_curveData != null)
            {
                m_curveData.CollectionChanged -= OnCurveCollectionChanged;
            }
        }

        #endregion
    }
}
