/*
 * Converts objects to and from JSON, using a separate cached settings object for each app type, so
 * each app only sees the properties marked visible to it. Every public method gets its settings
 * through GetSettings. The settings' resolver decides, per property and per instance, whether to
 * write a value, while the converters fix the wire shapes of DateTimeOffset, byte arrays and
 * IPaymentMethod. Filtering applies only when writing: reading fills any property whose JSON name
 * is present. Date-like strings stay strings while parsing, so the date converter alone interprets
 * them.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace tordaVel.API.Models
{
    internal static class Serialiser
    {
        #region Cached Static Settings

        /// <summary>
        /// Built once and shared by all calls. Each holds its own ContractResolver, so resolved
        /// contracts are cached per app type rather than shared across app types.
        /// </summary>
        static readonly JsonSerializerSettings JukeboxSettings = new SerializerSettings(AppType.Jukebox);
        static readonly JsonSerializerSettings PlayerSettings = new SerializerSettings(AppType.Player);
        static readonly JsonSerializerSettings AdminSettings = new SerializerSettings(AppType.Admin);
        static readonly JsonSerializerSettings SonosServiceSettings = new SerializerSettings(AppType.SonosService);
        static readonly JsonSerializerSettings PublicWebsiteSettings = new SerializerSettings(AppType.PublicWebsite);
        static readonly JsonSerializerSettings TaskSettings = new SerializerSettings(AppType.Task);
        static readonly JsonSerializerSettings BundlerSettings = new SerializerSettings(AppType.Bundler);

        #endregion

        #region Serialiser Settings

        /// <summary>
        /// Common settings for every app type; only the contract resolver differs between
        /// instances.
        /// </summary>
        private class SerializerSettings : JsonSerializerSettings
        {
            /// <summary>
            /// This is also the first format ParseISO8601 tries, so the iso8601 field written with
            /// it, for example a value ending in T14:30:00.000+10:00, reads back exactly.
            /// </summary>
            public const string ISO8601DateFormatString = "yyyy-MM-ddTHH:mm:ss.fffzzz";

            public SerializerSettings(AppType appType)
            {
                ContractResolver = new ContractResolver(appType);

                Formatting = Formatting.Indented;
                // Stops Json.NET from turning date-like strings into Date tokens.
                // DateTimeOffsetConverter only handles String, Integer, Float and StartObject
                // tokens, so without this setting, date strings would not reach its ISO parser.
                DateParseHandling = DateParseHandling.None;
                DateFormatString = ISO8601DateFormatString;
                // Applied to every app type alike, so dates, byte arrays and payment methods have
                // the same format whatever the audience.
                Converters = new JsonConverter[] { new DateTimeOffsetConverter(), new AudioMedia.Converter(), new IPaymentMethodConverter(), new DataConverter() };
            }
        }

        /// <summary>
        /// Attaches a ShouldSerialize predicate to every property, so visibility is decided per
        /// instance at write time from the app type this resolver was built for.
        /// </summary>
        private class ContractResolver : DefaultContractResolver
        {
            AppType appType;

            public ContractResolver(AppType appType)
            {
                this.appType = appType;
            }

            protected override JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);

                // Checks run in order: JSON-RPC requests first, then responses, then any member
                // named Extra, and only then the VisibleTo attribute. The earlier cases ignore
                // VisibleTo entirely.
                property.ShouldSerialize = instance =>
                {
                    // Every property of a request is written, whatever its attributes.
                    if (instance is JSONRPC.Request)
                        return true;

                    if (instance is JSONRPC.Response)
                    {
                        var response = (JSONRPC.Response)instance;

                        // Keeps result and error mutually exclusive. With Error null, only result
                        // is written; otherwise only properties of type Error are written. Any
                        // other response property is always written.
                        if (property.PropertyName == "result")
                            return response.Error == null;
                        else if (property.PropertyType == typeof(JSONRPC.Error))
                            return response.Error != null;

                        return true;
                    }
                    else if (member.Name == "Extra")
                    {
                        // Extra is written only when the instance is a Model whose Extra is a
                        // non-empty IDictionary<string, object>. If Extra is null, empty or of
                        // another type, the `as` cast or the count drops it.
                        IDictionary<string, object> extra;

                        extra = (instance as Model)?.Extra as IDictionary<string, object>;

                        return extra != null && extra.Count > 0;
                    }

                    var visibleToAttribute = member.GetCustomAttribute<VisibleToAttribute>();

                    // HasFlag needs every bit of this resolver's app type to be set in the
                    // attribute. For example, VisibleTo(Player | Admin) is written for Player and
                    // for Admin but not for Jukebox.
                    if (visibleToAttribute != null && visibleToAttribute.AppType.HasFlag(appType))
                        return true;

                    // Properties without a VisibleTo attribute are never written, apart from the
                    // cases above.
                    return false;
                };

                return property;
            }
        }

        #endregion

        #region Serialiser Functions

        /// <summary>
        /// Returns a MemoryStream rewound to the start for the caller to read and dispose. The
        /// writer is flushed but not disposed, because disposing it would also close the stream
        /// being returned.
        /// </summary>
        public static Stream SerialiseToStream(object obj, AppType appType, UserAgent userAgent)
        {
            var stream = new MemoryStream();
            // A StreamWriter given Encoding.UTF8 emits the UTF-8 byte order mark before the JSON.
            var writer = new JsonTextWriter(new StreamWriter(stream, Encoding.UTF8));
            var serialiser = JsonSerializer.CreateDefault(GetSettings(appType, userAgent));

            serialiser.Serialize(writer, obj);

            // Pushes buffered text through the StreamWriter into the MemoryStream. Without this,
            // the stream could be short or empty.
            writer.Flush();
            stream.Position = 0;

            return stream;
        }

        /// <summary>
        /// Same filtering and converters as SerialiseToStream, but returns the JSON as a string.
        /// </summary>
        public static String Serialise(object obj, AppType appType, UserAgent userAgent)
        {
            return JsonConvert.SerializeObject(obj, GetSettings(appType, userAgent));
        }

        /// <summary>
        /// Non-generic form, for when the target type is only known at run time.
        /// </summary>
        public static object Deserialise(String json, Type objectType, AppType appType, UserAgent userAgent)
        {
            return JsonConvert.DeserializeObject(json, objectType, GetSettings(appType, userAgent));
        }

        public static T Deserialise<T>(String json, AppType appType, UserAgent userAgent)
        {
            return JsonConvert.DeserializeObject<T>(json, GetSettings(appType, userAgent));
        }

        /// <summary>
        /// Disposing the reader at the end of the using block also closes jsonStream, so the caller
        /// cannot reuse it afterwards.
        /// </summary>
        public static T Deserialise<T>(Stream jsonStream, AppType appType, UserAgent userAgent)
        {
            using (var reader = new JsonTextReader(new StreamReader(jsonStream, Encoding.UTF8)))
            {
                var serialiser = JsonSerializer.CreateDefault(GetSettings(appType, userAgent));

                return serialiser.Deserialize<T>(reader);
            }
        }

        /// <summary>
        /// Maps each single listed app type to its cached settings. Any other value throws, so
        /// callers must pass exactly one of the listed types.
        /// </summary>
        static JsonSerializerSettings GetSettings(AppType appType, UserAgent userAgent)
        {
            switch (appType)
            {
                case AppType.Jukebox: return JukeboxSettings;
                case AppType.Player: return PlayerSettings;
                case AppType.Admin: return AdminSettings;
                case AppType.SonosService: return SonosServiceSettings;
                case AppType.PublicWebsite: return PublicWebsiteSettings;
                case AppType.Task: return TaskSettings;
                case AppType.Bundler: return BundlerSettings;
                default: throw new Exception($"App type {appType} not supported by the serialiser.");
            }
        }

        #endregion

        #region Converters

        /// <summary>
        /// Reads a DateTimeOffset from an ISO 8601 string, from a Unix time in seconds, or from the
        /// object WriteJson produces. It always writes that object form.
        /// </summary>
        class DateTimeOffsetConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => (objectType == typeof(DateTimeOffset) || objectType == typeof(DateTimeOffset?));

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                DateTimeOffset? dtOffset = null;

                // An unparseable string is treated as an error rather than as a null date.
                if (reader.TokenType == JsonToken.String)
                {
                    dtOffset = ParseISO8601((String)reader.Value);

                    if (dtOffset == null)
                        throw new FormatException("Received a string date/time, but it wasn't in a parseable ISO8601 format.");
                }

                // Numbers are seconds since the Unix epoch, and fractions are allowed. For
                // example, 1.5 becomes 1500 ms past the epoch, at offset zero.
                if (reader.TokenType == JsonToken.Float || reader.TokenType == JsonToken.Integer)
                {
                    double dt;

                    try { dt = Convert.ToDouble(reader.Value); } catch { dt = (double)reader.Value; }

                    // The cast truncates below one millisecond: 1.2345 s becomes 1234 ms.
                    dtOffset = DateTimeOffset.FromUnixTimeMilliseconds((long)(dt * 1000));
                }
                else if (reader.TokenType == JsonToken.StartObject)
                {
                    // Object form. Fields may come in any order and each one is optional; the loop
                    // ends at the object's closing brace.
                    DateTimeOffset? dateISO8601 = null, dateUnixTime = null;
                    int? offsetSeconds = null;

                    while (reader.Read())
                    {
                        if (reader.TokenType == JsonToken.EndObject)
                            break;

                        if (reader.TokenType == JsonToken.PropertyName)
                        {
                            // Each recognised name reads its value immediately with the matching
                            // typed read. In this form, unixTime is also in seconds, like the bare
                            // numeric form.
                            if ((String)reader.Value == "iso8601")
                                dateISO8601 = ParseISO8601(reader.ReadAsString());
                            else if ((String)reader.Value == "unixTime")
                                dateUnixTime = DateTimeOffset.FromUnixTimeMilliseconds((long)(reader.ReadAsDouble() * 1000));
                            else if ((String)reader.Value == "offsetSeconds")
                                offsetSeconds = reader.ReadAsInt32();
                        }
                    }

                    // The ISO string wins. unixTime is used only when iso8601 is missing or did
                    // not parse.
                    dtOffset = dateISO8601 ?? dateUnixTime;

                    if (offsetSeconds != null && dtOffset != null)
                    {
                        // offsetSeconds only re-expresses a zero-offset value, keeping the same
                        // instant. For example, unixTime 0 with offsetSeconds 36000 becomes 10:00
                        // at +10:00. A value that already carries a non-zero offset keeps its own
                        // offset.
                        if (dtOffset.Value.Offset == TimeSpan.Zero)
                            dtOffset = dtOffset.Value.ToOffset(TimeSpan.FromSeconds((int)offsetSeconds));
                    }
                }

                // Returns null for tokens not handled above, such as a JSON null, and for an
                // object with neither date field.
                return dtOffset;
            }

            /// <summary>
            /// Writes an object with unixTime, offsetSeconds and iso8601, which ReadJson accepts
            /// back.
            /// </summary>
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                if (value == null)
                {
                    writer.WriteNull();
                    return;
                }

                var dtOffset = (DateTimeOffset)value;

                writer.WriteStartObject();
                // Milliseconds divided by 1000 gives seconds with a fraction: 1500 ms is written
                // as 1.5.
                writer.WritePropertyName("unixTime"); writer.WriteValue((double)dtOffset.ToUnixTimeMilliseconds() / 1e3f);
                // The offset in whole seconds: +10:00 gives 36000, and -05:30 gives -19800.
                writer.WritePropertyName("offsetSeconds"); writer.WriteValue((int)dtOffset.Offset.TotalSeconds);
                // Uses the serializer's DateFormatString, which under these settings is
                // ISO8601DateFormatString.
                writer.WritePropertyName("iso8601"); writer.WriteValue(dtOffset.ToString(serializer.DateFormatString));
                writer.WriteEndObject();
            }

            /// <summary>
            /// Returns null instead of throwing when no format matches.
            /// </summary>
            DateTimeOffset? ParseISO8601(String value)
            {
                DateTimeOffset result;

                // Accepts the writer's own format, UTC strings ending in Z with zero to six
                // fraction digits, explicit offsets with zero to six fraction digits, and the
                // standard round-trip and sortable patterns. AssumeUniversal makes a string
                // without an offset, as in the sortable pattern, read as UTC.
                if (DateTimeOffset.TryParseExact(
                    value,
                    new String[]
                    {
                        SerializerSettings.ISO8601DateFormatString,

                        "yyyy-MM-ddTHH:mm:ss\\Z",
                        "yyyy-MM-ddTHH:mm:ss.f\\Z",
                        "yyyy-MM-ddTHH:mm:ss.ff\\Z",
                        "yyyy-MM-ddTHH:mm:ss.fff\\Z",
                        "yyyy-MM-ddTHH:mm:ss.ffff\\Z",
                        "yyyy-MM-ddTHH:mm:ss.fffff\\Z",
                        "yyyy-MM-ddTHH:mm:ss.ffffff\\Z",

                        "yyyy-MM-ddTHH:mm:sszzz",

                        "yyyy-MM-ddTHH:mm:ss.fzzz",
                        "yyyy-MM-ddTHH:mm:ss.ffzzz",
                        "yyyy-MM-ddTHH:mm:ss.fffzzz",
                        "yyyy-MM-ddTHH:mm:ss.ffffzzz",
                        "yyyy-MM-ddTHH:mm:ss.fffffzzz",
                        "yyyy-MM-ddTHH:mm:ss.ffffffzzz",

                        "o", "s"
                    },
                    System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.AssumeUniversal,
                    out result
                ))
                {
                    return result;
                }

                return null;
            }
        }

        /// <summary>
        /// Matches only the declared interface type, so a property or element declared as
        /// IPaymentMethod is read through this converter.
        /// </summary>
        class IPaymentMethodConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(IPaymentMethod);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                // Every incoming payment method becomes a CreditCard, whatever the JSON holds.
                return serializer.Deserialize<CreditCard>(reader);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                // Writing through this converter is not supported and throws.
                throw new NotSupportedException();
            }
        }
        
        /// <summary>
        /// Carries byte arrays as Base64 strings in both directions.
        /// </summary>
        class DataConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(byte[]);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                byte[] fileData = null;

                // Any token that is not a string, including null, reads as a null array.
                if (reader.TokenType == JsonToken.String)
                    fileData = UtilitiesAndExtensions.BytesFromBase64String((String)reader.Value);

                return fileData;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                // A null value, or any value that is not a byte[], is written as JSON null.
                if (!(value is byte[] fileData))
                {
                    writer.WriteNull();
                    return;
                }

                writer.WriteValue(Convert.ToBase64String(fileData));
            }
        }
        #endregion
    }
}
