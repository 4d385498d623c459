using System;
using Common.Data.Helpers;
using Newtonsoft.Json;

namespace Common.Data.Aud.Sisi
{
    /// <summary>
    /// Sisi data point.
    /// </summary>
    public class SisiDataPoint : ObservableData
    {
        #region Fields. 

        /// <summary>
        /// Every setter below returns early while the object is read-only and raises a change
        /// notice only when the stored value really differs.
        /// </summary>
        private int m_level;
        private int? m_maskingLevel;
        private int m_frequency;
        private int? m_presentationCount;
        private int? m_detectionCount;
        private double m_modulationSize;

        #endregion

        #region Public properties.

        /// <summary>
        /// Gets or sets level.
        /// Property set is ignored, if object is read-only.
        /// </summary>
        public int Level
        {
            get { return m_level; }

            set
            {
                if (m_isReadOnly)
                    return;

                if (value == m_level)
                    return;

                m_level = value;
                OnPropertyChanged(nameof(Level));
            }
        }

        /// <summary>
        /// Gets or sets frequency.
        /// Property set is ignored, if object is read-only.
        /// </summary>
        public int Frequency
        {
            get { return m_frequency; }

            set
            {
                if (m_isReadOnly)
                    return;

                if (value == m_frequency)
                    return;

                m_frequency = value;
                OnPropertyChanged(nameof(Frequency));
            }
        }

        /// <summary>
        /// Gets whether message is masked or not.
        /// </summary>
        [JsonIgnore]
        public bool IsMasked
        {
            // True whenever a masking level is stored, including a level of zero; only null means
            // unmasked.
            get { return m_maskingLevel.HasValue; }
        }

        /// <summary>
        /// Gets amount of masking.
        /// Property set is ignored, if object is read-only.
        /// </summary>
        public int? MaskingLevel
        {
            get { return m_maskingLevel; }

            set
            {
                if (m_isReadOnly)
                    return;

                // Nullable comparison: null equals null, and null never equals any number, so
                // clearing or first setting the level still notifies.
                if (value == m_maskingLevel)
                    return;

                m_maskingLevel = value;
                OnPropertyChanged(nameof(MaskingLevel));
            }
        }

        /// <summary>
        /// Gets or sets presentation count.
        /// Property set is ignored, if object is read-only.
        /// </summary>
        public int? PresentationCount
        {
            get { return m_presentationCount; }

            set
            {
                if (m_isReadOnly)
                    return;

                if (value == m_presentationCount)
                    return;

                m_presentationCount = value;
                OnPropertyChanged(nameof(PresentationCount));
            }
        }

        /// <summary>
        /// Gets or sets detection count.
        /// Property set is ignored, if object is read-only.
        /// </summary>
        public int? DetectionCount
        {
            get { return m_detectionCount; }

            set
            {
                if (m_isReadOnly)
                    return;

                if (value == m_detectionCount)
                    return;

                m_detectionCount = value;
                OnPropertyChanged(nameof(DetectionCount));
            }
        }

        /// <summary>
        /// Gets or sets modulation size.
        /// Property set is ignored, if object is read-only.
        /// </summary>
        public double ModulationSize
        {
            get { return m_modulationSize; }

            set
            {
                if (m_isReadOnly)
                    return;

                // Uses Equals rather than == so that setting NaN over NaN counts as no change and
                // raises no notice.
                if (value.Equals(m_modulationSize))
                    return;

                m_modulationSize = value;
                OnPropertyChanged(nameof(ModulationSize));
            }
        }

        #endregion
    }
}
