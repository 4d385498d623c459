/*
 * Computes a pure-tone average from an audiometry curve for a watched set of frequencies and holds
 * the result in PTAValue. The static CalculatePTA does the arithmetic. An instance reruns it at
 * construction, whenever the frequency collection raises CollectionChanged, and whenever the base
 * observer calls OnChanged.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Common.Data.Aud.Audiometry;
using Seldavex.MvvmTools.Collections.Interfaces;
using Common.Interfaces.Enums;
using System.Collections.Generic;

namespace Common.Data.Helpers.Calc
{
    public class PTACalculator : AudiogramObserver
    {
        #region Variables

        private readonly IObservableEnumerable<int> m_frequencies;
        private double? m_ptaValue;

        #endregion

        #region Constructor

        /// <summary>
        /// Subscribes before the first calculation, so PTAValue is current from construction on and
        /// follows later frequency changes.
        /// </summary>
        public PTACalculator(IObservableEnumerable<int> frequencies, AudiometryCurveData curveData) : base(curveData)
        {
            m_frequencies = frequencies;
            m_frequencies.CollectionChanged += OnFrequenciesCollectionChanged;
            CalculatePta();
        }

        /// <summary>
        /// Returns null for null input, for an empty frequency list or for any frequency missing
        /// from the curve. Returns noResponseResult as soon as a matched point lacks Ok status. A
        /// frequency listed twice is summed and counted twice.
        /// </summary>
        public static double? CalculatePTA(IEnumerable<int> frequencies, AudiometryCurveData curveData, double? noResponseResult = default)
        {
            if (frequencies == null || curveData == null)
                return null;

            double? ptaResult = null;
            foreach(var frequency in frequencies)
            {
                var point = curveData.FirstOrDefault(n => n.Frequency == frequency);
                if (point == null)
                {
                    // Don't calculate => no result
                    return null;
                }

                if (point.Status == AudStatus.Ok)
                {
                    ptaResult = ptaResult.GetValueOrDefault() + point.Level;
                }
                else
                {
                    return noResponseResult;
                }
            }
            if (ptaResult.HasValue)
            {
                // Average, rounded to whole number
                ptaResult = Math.Round((double)(ptaResult / frequencies.Count()));
            }
            return ptaResult;
        }

        #endregion

        #region Public members

        protected override void OnChanged()
        {
            CalculatePta();
        }

        private void OnFrequenciesCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            CalculatePta();
        }

        private void CalculatePta()
        {
            PTAValue = CalculatePTA(m_frequencies, CurveData);
        }

        public double? PTAValue
        {
            get { return m_ptaValue; }
            // The setter is private, so only a recalculation can change the value.
            private set { SetProperty(value, ref m_ptaValue); }
        }

        #endregion
    }
}
