/*
 * A data set of word recognition curves whose Data collection is read and written through
 * SpeechDataJsonConverter. GetCommonData picks one curve for an ear side and threshold type. It
 * filters by transducer, audio mode and aided state, falls back across transducer kinds when no
 * transducer is given, and then chooses among the remaining curves by masking state. Free audio
 * mode skips the audio mode check.
 */
using Common.Data.Aud.Common;
using Common.Interfaces.Core.Aud;
using Common.Interfaces.Enums;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Common.Data.Aud.WordRecognition
{
    public class WordRecognitionDataSet : BaseAudDataSet<WordRecognitionCurveData>
    {
        public WordRecognitionDataSet() : this(null, null)
        {
        }

        internal WordRecognitionDataSet(Interfaces.Data.ISession session, System.Data.DataRow dataRow) : base(Interfaces.Enums.TestId.WR, session, dataRow)
        {
        }

        /// <summary>
        /// The override exists to attach the converter. Get and set pass straight through to the
        /// base.
        /// </summary>
        [JsonConverter(typeof(Speech.SpeechDataJsonConverter))]
        public override Helpers.AsyncObservableDataCollection<WordRecognitionCurveData> Data
        {
            get
            {
                return base.Data;
            }
            set
            {
                base.Data = value;
            }
        }

        public WordRecognitionCurveData CreateCurve()
        {
            return new WordRecognitionCurveData(Dispatcher);
        }

        /// <summary>
        /// A null aided or masked argument places no constraint on that property. The result is
        /// null only when the set is empty or no curve passes the filters.
        /// </summary>
        public WordRecognitionCurveData GetCommonData(Interfaces.Enums.Earside earside,
             ThresholdType thresholdType = ThresholdType.HTL,
             ITransducer transducer = null,
             AudioMode audioMode = AudioMode.Monitoring,
             bool? aided = null,
             bool? masked = null)
        {
            if (Count == 0)
            {
                return null;
            }

            IEnumerable<WordRecognitionCurveData> list = null;
            if (transducer != null)
            {
                // With a transducer, curves must match its Id, and a curve with no transducer data
                // never matches.
                if (audioMode == AudioMode.Free)
                {
                    list = this.Where(c => c != null && c.Earside == earside && c.ThresholdType == thresholdType &&
                        c.TransducerData?.Transducer?.Id == transducer.Id &&
                        (!aided.HasValue || c.IsAided == aided));
                }
                else
                {
                    list = this.Where(c => c != null && c.Earside == earside && c.ThresholdType == thresholdType &&
                        c.TransducerData?.Transducer?.Id == transducer.Id && c.AudioMode == audioMode &&
                        (!aided.HasValue || c.IsAided == aided));
                }
            }
            else
            {
                IEnumerable<WordRecognitionCurveData> data;
                if (audioMode == AudioMode.Free)
                {
                    data = this.Where(c => c != null && c.Earside == earside && c.ThresholdType == thresholdType &&
                    (!aided.HasValue || c.IsAided == aided));
                }
                else
                {
                    data = this.Where(c => c != null && c.Earside == earside && c.ThresholdType == thresholdType && c.AudioMode == audioMode &&
                    (!aided.HasValue || c.IsAided == aided));
                }

                if (data == null)
                {
                    return null;
                }

                // First choice is curves whose transducer is air-conducted or unknown: a missing
                // transducer gives null, which is not false, so such curves are kept. Next come
                // free-field curves, then bone-conducted curves, both judged by
                // TransducerData.Type.
                list = data.Where(c => c != null && c.TransducerData?.Transducer?.Type.IsAC() != false);
                if (list == null || !list.Any())
                {
                    list = data.Where(c => c != null && c.TransducerData?.Type.IsFF() == true);
                }
                if (list == null || !list.Any())
                {
                    list = data.Where(c => c != null && c.TransducerData?.Type.IsBC() == true);
                }
            }

            if (list != null)
            {
                WordRecognitionCurveData curve = null;
                // A requested masking state is tried as fully masked first and then as partly
                // masked. If nothing matches, the fallbacks below still return a masked or first
                // curve rather than null. For example, with masked set to false and only masked
                // curves present, the first fully masked curve is returned.
                if (masked != null)
                {
                    curve = list.FirstOrDefault(c => c?.IsMasked == masked);
                    if (curve == null || !list.Any())
                    {
                        curve = list.FirstOrDefault(c => c?.HaveMasked == masked);
                    }
                }
                if (curve == null || !list.Any())
                {
                    curve = list.FirstOrDefault(c => c?.IsMasked == true);
                }
                if (curve == null || !list.Any())
                {
                    curve = list.FirstOrDefault(c => c?.HaveMasked == true);
                }
                if (curve == null || !list.Any())
                {
                    curve = list.FirstOrDefault();
                }
                return curve;
            }
            return null;
        }
    }
}
