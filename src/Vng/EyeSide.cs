namespace Common.Data.Vng
{
    /// <summary>
    /// The values index the eyes of an EyesData.
    /// </summary>
    public enum EyeSide
    {
        Left = 0,
        Right = 1
    }
}
