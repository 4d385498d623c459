/*
 * JSON converter that reads only: string tokens become byte arrays, object tokens are skipped and
 * give null, and CanWrite is false, so writing is left to the default serializer.
 */
using System;
using Common.Data.Common;
using Common.Data.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Common.Data.Tinnitus
{
    public class TinnitusDataSetConverter : JsonConverter
    {
        /// <summary>
        /// Set and cleared by the deserialization callbacks of TinnitusDataSet.
        /// </summary>
        public static TinnitusDataSet Target;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Any requested type other than byte[] gives null.
            if (objectType == typeof(byte[]))
            {
                try
                {
                    // An object token (older data kept points, not bytes) is skipped and yields null.
                    if (reader.TokenType == JsonToken.StartObject)
                    {
                        reader.Skip();
                        return null;
                    }

                    if (reader.TokenType == JsonToken.String)
                    {
                        var token = JToken.Load(reader);
                        // Json.NET converts a string token to byte[] by reading it as base64.
                        return token.ToObject<byte[]>();
                    }
                }
                catch (Exception e)
                {
                    // A token that cannot be read is logged, and null is returned.
                    SuiteTools.ErrorLogger.Log("TinnitusData", e);
                }
            }
            return null;
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Also accepts AsyncObservableDataCollection&lt;TinnitusPoint&gt;, but ReadJson returns
        /// null for that type.
        /// </summary>
        public override bool CanConvert(Type type)
        {
            return type == typeof(AsyncObservableDataCollection<TinnitusPoint>)
                   || type == typeof(byte[]);
        }
    }
}
