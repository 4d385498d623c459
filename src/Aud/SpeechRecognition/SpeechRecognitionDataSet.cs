/*
 * Stores the speech recognition curves of one test and selects the single curve that best fits a
 * requested ear side, transducer, audio mode, aided state and masking state. The constructors pass
 * TestId.SpeechRecognition to the base set, together with an optional session and data row. The
 * curve list is serialized through SpeechDataJsonConverter. GetCommonData filters in two stages:
 * it first narrows the curves by ear, transducer and mode, and then ranks the survivors by
 * masking.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Common.Interfaces.Core.Aud;
using Common.Interfaces.Data;
using Common.Interfaces.Enums;
using Common.Data.Aud.Common;
using Common.Data.Aud.Speech;
using Common.Data.Aud.Speech.SpeechRecognition;
using Common.Data.Helpers;
using Newtonsoft.Json;

namespace Common.Data.Aud.SpeechRecognition; 

public class SpeechRecognitionDataSet : BaseAudDataSet<SpeechRecognitionCurveData> {

    public SpeechRecognitionDataSet(): this(null, null){ } 
    internal SpeechRecognitionDataSet(ISession? session, DataRow? dataRow) : base(TestId.SpeechRecognition, session, dataRow){ }

    /// <summary>
    /// The override only attaches the custom JSON converter to the curve list. Reads and writes
    /// still go straight to the base property.
    /// </summary>
    [JsonConverter(typeof(SpeechDataJsonConverter))]
    public override AsyncObservableDataCollection<SpeechRecognitionCurveData> Data {
        get => base.Data;
        set => base.Data = value;
    }

    /// <summary>
    /// New curves share this set's Dispatcher, so they raise their notifications on the same thread
    /// as the set.
    /// </summary>
    public SpeechRecognitionCurveData CreateCurve() => new(Dispatcher);

    public SpeechRecognitionCurveData? GetCommonData(Earside earside, ITransducer? transducer = null,
        AudioMode audioMode = AudioMode.HL, bool? aided = null, bool? masked = null) {
        // An empty set returns null at once, before any filtering.
        if(Count == 0)
            return null;

        IEnumerable<SpeechRecognitionCurveData>? data = null;
        if(transducer != null) {
            // AudioMode.None turns off mode filtering, so curves of every mode pass. A null aided
            // value likewise accepts both aided and unaided curves.
            if(audioMode == AudioMode.None)
                data = this.Where(d => d != null
                                  && d.Earside == earside
                                  && d.TransducerData.Transducer.Id == transducer.Id
                                  && (!aided.HasValue || (d.IsAided == aided.Value)));
            else
                data = this.Where(d => d != null
                                  && d.Earside == earside
                                  && d.TransducerData.Transducer.Id == transducer.Id
                                  && d.AudioMode == audioMode
                                  && (!aided.HasValue || (d.IsAided == aided.Value)));
        } else {
            // When no transducer is given, candidates are limited to ear, mode and aided state. A
            // transducer family is then chosen in fixed order: air conduction first, then FF, then
            // BC. The first family that yields any curve wins.
            IEnumerable<SpeechRecognitionCurveData> candidates;
            if(audioMode == AudioMode.None)
                candidates = this.Where(d => d != null
                                        && d.Earside == earside
                                        && (!aided.HasValue || (d.IsAided == aided.Value)));
            else
                candidates = this.Where(d => d != null
                                        && d.Earside == earside
                                        && d.AudioMode == audioMode
                                        && (!aided.HasValue || (d.IsAided == aided.Value)));
            if(candidates == null)
                return null;
            data = candidates.Where(d => d != null && d.TransducerData.Transducer.Type.IsAC()
                                            && (!aided.HasValue || (d.IsAided == aided.Value)));
            // The FF query runs only when no AC curve matched. The BC query runs only when FF also
            // found nothing.
            if(data?.Any() != true)
                data = candidates.Where(d => d != null && d.TransducerData.Type.IsFF()
                                                && (!aided.HasValue || (d.IsAided == aided.Value)));
            if(data?.Any() != true)
                data = candidates.Where(d => d != null && d.TransducerData.Type.IsBC()
                                                && (!aided.HasValue || (d.IsAided == aided.Value)));
        }
        if(data != null) {
            SpeechRecognitionCurveData? result = null;
            // Masking preference runs from strongest to weakest: a curve whose IsMasked equals the
            // request, then one whose HaveMasked equals it, then any masked curve, then any curve
            // with HaveMasked, and finally the first curve. Example: with masked=false and curves
            // [A masked, B unmasked], the first test returns B.
            if(masked.HasValue) {
                result = data.FirstOrDefault(c => c?.IsMasked == masked.Value);
                if(result == null || !data.Any())
                    result = data.FirstOrDefault(c => c?.HaveMasked == masked.Value);
            }
            if(result == null || !data.Any())
                result = data.FirstOrDefault(c => c is { IsMasked: true });
            if(result == null || !data.Any())
                result = data.FirstOrDefault(c => c is { HaveMasked: true });
            if(result == null || !data.Any())
                result = data.FirstOrDefault();
            return result;
        }
        return null;
    }

}
