namespace Common.Interfaces.Enums
{
    /// <summary>
    /// One value per module whose data sets are in this library.
    /// </summary>
    public enum ModuleId
    {
        Audiometry,
        Tinnitus,
        Vng,
        Vo,
        Vroa
    }

    /// <summary>
    /// NONE is the older spelling of None.
    /// </summary>
    public enum Earside
    {
        None = 0,
        NONE = None,
        Left,
        Right,
        Both
    }

    /// <summary>
    /// Stored as the testtype integer of a tests row, so values must not change. NONE is the older
    /// spelling of Unknown.
    /// </summary>
    public enum TestId
    {
        Unknown = 0,
        NONE = Unknown,
        Audiometry = 1,
        WR = 2,
        SpeechRecognition = 3,
        QuickSIN = 4,
        SISI = 5,
        STG = 6,
        ToneDecay = 7,
        TinnitusPsychoPhysics = 8,
        VoDataSet = 9,
        VROA = 10,
        Spontaneous = 20,
        Gaze = 21,
        Saccade = 22,
        SmoothPursuit = 23,
        Optokinetic = 24,
        Caloric = 25
    }

    /// <summary>
    /// FIELD is the older spelling of Free (sound field).
    /// </summary>
    public enum AudioMode
    {
        None,
        HL,
        Monitoring,
        Free,
        FIELD = Free
    }

    /// <summary>
    /// Ok, Normal and Valid are one status: a measured result. NoResponse and CouldNotTest are
    /// results too, but invalid ones.
    /// </summary>
    public enum AudStatus
    {
        Ok = 0,
        Normal = Ok,
        Valid = Ok,
        Unknown,
        Missing,
        NoResponse,
        CouldNotTest
    }

    public enum TransducerType
    {
        Unknown,
        AirConduction,
        FreeField,
        BoneConduction
    }

    public enum TransducerSubType
    {
        None
    }

    public enum SignalType
    {
        None,
        Primary,
        Secondary
    }

    public enum ThresholdType
    {
        HTL,
        UncomfThreshold
    }

    public enum WordListType
    {
        Words
    }

    public enum QuickSinListType
    {
        Standard
    }

    public enum QuickSinSeverity
    {
        Normal,
        Mild,
        Moderate,
        Severe
    }

    public enum WrCalculationMethod
    {
        Max,
        First,
        Interpolate
    }

    public enum SrtCalculationMethod
    {
        LastScored,
        BestScored,
        Approximate,
        ApproximateByNormCurve
    }

    public enum WeightingType
    {
        None,
        A,
        C,
        D,
        Z
    }

    public enum CaloricType
    {
        Warm,
        Cool
    }

    public enum VoDataType
    {
        InsideEar
    }

    public enum TinnitusMatchingSuccess
    {
        Unknown
    }

    public enum ConnectionResult
    {
        None,
        Open
    }

    public enum DatabaseType
    {
        ReadOnly,
        ReadWrite
    }
}
