// Stand-in for Unity's UnityEngine (JsonUtility): only what the project's scripts use; no engine behind it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine;

public static class JsonUtility
{
    private static readonly JsonSerializerOptions Compact = CreateOptions(false);
    private static readonly JsonSerializerOptions Pretty = CreateOptions(true);

    public static T FromJson<T>(string json) => (T)(FromJson(json, typeof(T)) ?? default(T));

    public static object FromJson(string json, Type type)
    {
        if (string.IsNullOrEmpty(json))
        {
            return null;
        }
        if (typeof(Object).IsAssignableFrom(type))
        {
            throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
        }
        try
        {
            return JsonSerializer.Deserialize(json, type, Compact);
        }
        catch (Exception e) when (e is JsonException || e is NotSupportedException || e is InvalidOperationException)
        {
            throw new ArgumentException("JSON parse error: " + e.Message, e);
        }
    }

    public static string ToJson(object obj) => ToJson(obj, false);

    public static string ToJson(object obj, bool prettyPrint)
    {
        if (obj == null)
        {
            return "";
        }
        Type t = obj.GetType();
        bool plain = t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsArray || IsList(t);
        return plain ? "{}" : JsonSerializer.Serialize(obj, t, prettyPrint ? Pretty : Compact);
    }

    internal static string FormatFloat(double value, bool single)
    {
        string s = single ? ((float)value).ToString("R", CultureInfo.InvariantCulture) : value.ToString("R", CultureInfo.InvariantCulture);
        return s.IndexOfAny(new[] { '.', 'E', 'N', 'I' }) < 0 ? s + ".0" : s;
    }

    private static JsonSerializerOptions CreateOptions(bool indented)
    {
        var resolver = new DefaultJsonTypeInfoResolver();
        resolver.Modifiers.Add(UseUnityFields);
        return new JsonSerializerOptions
        {
            IncludeFields = true,
            WriteIndented = indented,
            IndentSize = 4,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            AllowTrailingCommas = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
            Converters = { new FloatConverter<float>(), new FloatConverter<double>() },
            TypeInfoResolver = resolver
        };
    }

    private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

    private static bool IsSerializable(Type t, bool element = false)
    {
        if (!element && (t.IsArray ? t.GetArrayRank() == 1 : IsList(t)))
        {
            return IsSerializable(t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0], true);
        }
        if (t.IsPrimitive || t.IsEnum || t == typeof(string))
        {
            return t != typeof(IntPtr) && t != typeof(UIntPtr);
        }
        return !t.IsArray && !t.IsAbstract && !t.ContainsGenericParameters && t.IsDefined(typeof(SerializableAttribute), false)
            && !(t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal) && !typeof(Object).IsAssignableFrom(t);
    }

    private static bool Included(FieldInfo f) =>
        !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && IsSerializable(f.FieldType)
        && (f.IsPublic || f.CustomAttributes.Any(a => a.AttributeType.Name == "SerializeField"));

    private static void UseUnityFields(JsonTypeInfo info)
    {
        Type type = info.Type;
        if (info.Kind != JsonTypeInfoKind.Object)
        {
            return;
        }
        if (info.CreateObject == null && !type.IsAbstract)
        {
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            info.CreateObject = ctor != null ? () => ctor.Invoke(null) : () => RuntimeHelpers.GetUninitializedObject(type);
        }
        info.Properties.Clear();
        var chain = new List<Type>();
        for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
        {
            chain.Insert(0, t);
        }
        var seen = new HashSet<string>();
        foreach (Type t in chain)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!Included(f) || !seen.Add(f.Name))
                {
                    continue;
                }
                Type ft = f.FieldType;
                object empty = ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : null;
                JsonPropertyInfo p = info.CreateJsonPropertyInfo(ft, f.Name);
                // A null field of a nested serializable class type is written as JSON null here,
                // while Unity, which keeps no null for such classes, writes an object with default
                // field values.
                p.Get = o => f.GetValue(o) ?? empty ?? (IsList(ft) ? Activator.CreateInstance(ft) : null);
                p.Set = f.SetValue;
                info.Properties.Add(p);
            }
        }
    }

    private sealed class FloatConverter<T> : JsonConverter<T>
    {
        public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            double v = reader.TokenType != JsonTokenType.String ? reader.GetDouble() : reader.GetString() switch
            {
                "NaN" => double.NaN,
                "Infinity" => double.PositiveInfinity,
                "-Infinity" => double.NegativeInfinity,
                string s => double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture)
            };
            return (T)(typeof(T) == typeof(float) ? (object)(float)v : v);
        }

        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            double v = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            if (double.IsFinite(v))
            {
                writer.WriteRawValue(FormatFloat(v, typeof(T) == typeof(float)), true);
            }
            else
            {
                writer.WriteStringValue(double.IsNaN(v) ? "NaN" : v > 0 ? "Infinity" : "-Infinity");
            }
        }
    }
}
