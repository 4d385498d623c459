/*
 * Holds one VNG recording as a list of EyesData samples, along with a comment and a creation time.
 * Its helpers read timing from the first and last samples, find the first target, shift timestamps
 * so the first sample sits at zero, and trim samples outside a time window. The timing helpers and
 * Trim assume the list is in ascending time order. Add, Trim and NormalizeTime change the list
 * without a change notice. Clear raises one, and Notify lets callers raise it after other edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Data.Helpers;
using Common.Interfaces.Data;
using Newtonsoft.Json;

namespace Common.Data.Vng
{
    public class BaseVngCurveData : ObservableData, IVngCurveData
    {
        protected string m_comment;
        protected DateTime m_createTime = DateTime.Now;
        protected IList<EyesData> m_eyesList;

        public string Comment
        {
            get => m_comment;
            set => SetProperty(value, ref m_comment);
        }

        public DateTime CreateTime
        {
            get => m_createTime;
            set => SetProperty(value, ref m_createTime);
        }

        [JsonProperty(TypeNameHandling = TypeNameHandling.None)]
        public IList<EyesData> EyesList
        {
            get => m_eyesList;
            set => SetProperty(value, ref m_eyesList);
        }

        public void Add(EyesData eyesData)
        {
            m_eyesList.Add(eyesData);
        }

        public void Clear()
        {
            if (m_eyesList?.Any() ?? false)
            {
                m_eyesList.Clear();
                OnPropertyChanged(nameof(EyesList));
            }
        }

        public double GetSeconds(EyesData eyesData)
        {
            // Gives seconds since the first sample, so a sample 1.5 s after it yields 1.5. The
            // result is 0 when the sample, the list or the first entry is null.
            return (eyesData?.DateTime - m_eyesList?[0]?.DateTime)?.TotalSeconds ?? 0;
        }

        public TimeSpan? GetTotalTime()
        {
            var finishTime = m_eyesList?.LastOrDefault()?.DateTime;
            var startTime = m_eyesList?.FirstOrDefault()?.DateTime;

            // Null when the list is null or empty, because then both times are null; otherwise the
            // span from the first sample to the last.
            return finishTime - startTime;
        }

        public DateTime? GetStartTime()
        {
            return m_eyesList?.FirstOrDefault()?.DateTime;
        }

        public DateTime? GetEndTime()
        {
            return m_eyesList?.LastOrDefault()?.DateTime;
        }

        public TargetData FindTarget()
        {
            return m_eyesList?.FirstOrDefault(l => l.Target != null)?.Target;
        }

        public static void NormalizeTime(IList<EyesData> eyesList)
        {
            if (eyesList != null && eyesList.Any())
            {
                // Each timestamp becomes its offset from the first sample. Samples at 10:00:00 and
                // 10:00:02 become tick 0 and two seconds past DateTime.MinValue.
                var t0 = eyesList.First().DateTime.Ticks;
                foreach (var eyesData in eyesList)
                    eyesData.DateTime = new DateTime(eyesData.DateTime.Ticks - t0);
            }
        }

        public void NormalizeTime()
        {
            NormalizeTime(m_eyesList);
        }

        public void Trim(DateTime minTime, DateTime maxTime)
        {
            // A default value for either bound turns trimming off entirely.
            if (m_eyesList == null || minTime == default(DateTime) || maxTime == default(DateTime))
                return;

            // Samples are removed only from the two ends. A sample in the middle that falls
            // outside the window stays.
            while (m_eyesList.Count > 0 && m_eyesList[0].DateTime < minTime)
                m_eyesList.RemoveAt(0);

            while (m_eyesList.Count > 0 && m_eyesList[m_eyesList.Count - 1].DateTime > maxTime)
                m_eyesList.RemoveAt(m_eyesList.Count - 1);
        }

        /// <summary>
        ///     Method notification about changing data
        /// </summary>
        public void Notify()
        {
            base.OnPropertyChanged(nameof(EyesList));
        }

        public override object Clone()
        {
            return (VngCurveData) base.Clone();
        }
    }
}
