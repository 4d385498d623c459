/*
 * Newtonsoft.Json converter for double and float that only writes: WriteJson rounds the value to
 * m_digits decimal places, with halves going away from zero, and CanRead false keeps the
 * serializer from reading.
 */
using System;
using Newtonsoft.Json;

namespace Common.Data.Helpers;

/// <summary>
/// Writes a number rounded to the given count of decimal digits.
/// </summary>
public class JsonNumberPrecisionConverter : JsonConverter
{
    private readonly int m_digits;

    public JsonNumberPrecisionConverter(int digits)
    {
        m_digits = digits;
    }

    public override bool CanRead => false;

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        // With 2 digits, 0.125 is written as 0.13 and -0.125 as -0.13, not rounded to even.
        writer.WriteValue(Math.Round(Convert.ToDouble(value), m_digits, MidpointRounding.AwayFromZero));
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }

    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(double) || objectType == typeof(float);
    }
}
