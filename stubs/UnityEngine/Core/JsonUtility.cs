// Stand-in for Unity's UnityEngine.JsonUtility: Unity's serialized fields only (no properties, no dictionaries, no object
// references), enums as numbers, null strings/arrays/objects written blank; Newtonsoft.Json does the text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		sealed class Contracts : DefaultContractResolver
		{
			[ThreadStatic] internal static int depth;

			/// <summary>
			/// Fields whose kind is an object reference are left out of the JSON entirely. Unity's
			/// JsonUtility instead writes such a reference as an object holding its instanceID.
			/// </summary>
			protected override List<MemberInfo> GetSerializableMembers(Type t) =>
				EngineSerial.Fields(t).Where(f => EngineSerial.KindOf(f.FieldType, EngineSerial.Stub(f.DeclaringType)) != EngineSerial.Kind.Ref).Cast<MemberInfo>().ToList();

			protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization ms)
			{
				var l = new List<JsonProperty>();
				foreach (FieldInfo f in GetSerializableMembers(type))
				{
					l.Add(Property(f, f.Name, true));
					foreach (FormerlySerializedAsAttribute a in f.GetCustomAttributes(typeof(FormerlySerializedAsAttribute), false)) l.Add(Property(f, a.oldName, false));
				}
				return l;
			}

			JsonProperty Property(FieldInfo f, string name, bool write)
			{
				var p = base.CreateProperty(f, MemberSerialization.Fields);
				p.PropertyName = name;
				p.Readable = write;
				p.Writable = true;
				p.Ignored = false;
				p.ValueProvider = new Blanking(p.ValueProvider, f.FieldType);
				return p;
			}

			protected override JsonObjectContract CreateObjectContract(Type t)
			{
				var c = base.CreateObjectContract(t);
				c.DefaultCreator = () => EngineSerial.New(t);
				c.DefaultCreatorNonPublic = false;
				c.OnSerializingCallbacks.Add((o, x) => depth++);
				c.OnSerializedCallbacks.Add((o, x) => depth--);
				return c;
			}
		}

		// Writes null as Unity does: "" for strings, [] for arrays and lists, a blank object (up to a depth).
		sealed class Blanking : IValueProvider
		{
			readonly IValueProvider inner;
			readonly Type type;
			public Blanking(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }
			public void SetValue(object target, object value) => inner.SetValue(target, value);

			public object GetValue(object target)
			{
				var v = inner.GetValue(target);
				if (v != null || type.IsValueType) return v;
				if (type == typeof(string)) return "";
				if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
				return type.IsAbstract || Contracts.depth > 7 ? null : EngineSerial.New(type);
			}
		}

		static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
		{
			ContractResolver = new Contracts(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			Culture = CultureInfo.InvariantCulture,
			FloatParseHandling = FloatParseHandling.Double,
		});

		public static string ToJson(object obj) => ToJson(obj, false);

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var sw = new StringWriter(CultureInfo.InvariantCulture);
			using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
			{
				Contracts.depth = 0;
				serializer.Serialize(w, obj);
			}
			return sw.ToString();
		}

		public static T FromJson<T>(string json) => FromJson(json, typeof(T)) is T t ? t : default;

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			// A ScriptableObject type is created here, with its creation callbacks run before the
			// JSON is applied, and then filled. Unity's FromJson supports no UnityEngine.Object
			// types, ScriptableObject included; there they are filled with FromJsonOverwrite.
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				var so = ScriptableObject.CreateInstance(type);
				FromJsonOverwrite(json, so);
				return so;
			}
			if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			using (var r = new JsonTextReader(new StringReader(json)))
				return serializer.Deserialize(r, type);
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json)) return;
			using (var r = new JsonTextReader(new StringReader(json))) serializer.Populate(r, objectToOverwrite);
		}
	}
}
