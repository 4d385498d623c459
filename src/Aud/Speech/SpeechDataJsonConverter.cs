/*
 * A Json.NET converter for the Data collections of the word recognition and speech recognition
 * data sets. On read, it fills an existing instance, or a new one, with type-name handling turned
 * off, and then restores the serializer's previous setting. On write, it passes the value to the
 * serializer.
 */
using Newtonsoft.Json;
using System;

namespace Common.Data.Aud.Speech
{
    public class SpeechDataJsonConverter : JsonConverter
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var typeNameHandling = serializer.TypeNameHandling;
            serializer.TypeNameHandling = TypeNameHandling.None;
            if (existingValue == null)
            {
                // With no existing value, it creates the collection through objectType's
                // parameterless constructor.
                existingValue = Activator.CreateInstance(objectType);
            }
            serializer.Populate(reader, existingValue);
            serializer.TypeNameHandling = typeNameHandling;
            return existingValue;
        }

        public override bool CanConvert(Type objectType)
        {
            // Compares against the declared Data property types through reflection, so only those
            // exact types match, not subclasses.
            return
                objectType == typeof(WordRecognition.WordRecognitionDataSet).GetProperty(nameof(WordRecognition.WordRecognitionDataSet.Data)).PropertyType ||
                objectType == typeof(Aud.SpeechRecognition.SpeechRecognitionDataSet).GetProperty(nameof(Aud.SpeechRecognition.SpeechRecognitionDataSet.Data)).PropertyType;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
