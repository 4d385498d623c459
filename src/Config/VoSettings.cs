namespace Common.Config.TestSettings.Vo
{
    /// <summary>
    /// Video otoscopy settings; JpeqQuality is the JPEG quality (0 to 100) images are stored at.
    /// </summary>
    public class VoSettings
    {
        public int? JpeqQuality { get; set; }
    }
}
