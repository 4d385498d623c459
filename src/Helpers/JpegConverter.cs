/*
 * A Json.NET converter that stores Bitmap values as JPEG-encoded bytes, which Json.NET writes as a
 * base64 string, and reads those bytes back into a Bitmap. The JPEG quality comes from the
 * constructor argument, or from VoSettings, falling back to 90.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Common.Config.TestSettings.Vo;
using Common.SuiteTools;
using Newtonsoft.Json;
using Encoder = System.Drawing.Imaging.Encoder;

namespace Common.Data.Helpers;

public class JpegConverter : JsonConverter
{
    private const int DefaultJpegQuality = 90;
    
    private readonly int m_quality = DefaultJpegQuality;

    public JpegConverter()
    {
        var vo = SuiteProps.GetSetting<VoSettings>();
        // Falls back to 90 when the setting object or its value is absent.
        m_quality = vo?.JpeqQuality ?? DefaultJpegQuality;
    }

    public JpegConverter(int quality)
    {
        m_quality = quality;
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        if (value is Bitmap image)
        {
            using (var stream = new MemoryStream())
            {
                using var encoderParameters = new EncoderParameters(1);
                encoderParameters.Param[0] =
                    new EncoderParameter(Encoder.Quality, m_quality);
                // The built-in JPEG encoder is needed because Save takes quality parameters only
                // together with a codec.
                var jpegCodec = ImageCodecInfo.GetImageEncoders().FirstOrDefault(x => x.FormatID == ImageFormat.Jpeg.Guid);
                image.Save(stream, jpegCodec, encoderParameters);
                var buffer = new byte[stream.Length];
                stream.Position = 0;
                // ReSharper disable once MustUseReturnValue
                stream.Read(buffer, 0, (int) stream.Length);
                serializer.Serialize(writer, buffer);
            }
        }
    }

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)

    {
        byte[] data = serializer.Deserialize<byte[]>(reader);
        // A null JSON value yields null. The Bitmap keeps the MemoryStream because GDI+ reads from
        // it for the image's whole lifetime.
        return data == null ? null : new Bitmap(new MemoryStream(data));
    }

    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof (Bitmap);
    }
}
