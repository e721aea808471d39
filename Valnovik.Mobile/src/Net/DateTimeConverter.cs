/*
 * A Json.NET converter for DateTime and nullable DateTime that only reads. It marks parsed dates
 * as UTC, rejects other tokens, and throws NotSupportedException on write.
 */
using System;
using Newtonsoft.Json;

namespace Valnovik.Mobile.Net
{
    internal class DateTimeConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            if (reader.TokenType != JsonToken.Date)
            {
                throw new Exception("Incorrect token type");
            }

            // SpecifyKind changes only the Kind flag, not the clock value, so a parsed 14:00 stays
            // 14:00, now tagged UTC.
            return DateTime.SpecifyKind((DateTime)reader.Value, DateTimeKind.Utc);
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
        }
    }
}
