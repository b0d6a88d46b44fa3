using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Reads back what <see cref="BinaryPersister"/> writes, in the same order: each Serialize call
	/// of an IPersistable reads the value its saving call wrote. Objects, types and assemblies share
	/// one id space; an id seen before stands for the object already restored.
	/// </summary>
	internal sealed class BinaryStateReader : SerializerBase, IPersistBase
	{
		private BinaryReader reader;

		private ObjectIdMap objects;

		private Assembly rootAssembly;

		private string rootNamespace;

		public BinaryStateReader(Stream stream)
		{
			this.reader = new BinaryReader(stream);
			this.objects = new ObjectIdMap(null, new StreamingContext(StreamingContextStates.All));
		}

		/// <summary>
		/// Checks the signature and reads the root assembly and namespace written by Start.
		/// </summary>
		public bool Start(object obj, string signature, PersFlags flags)
		{
			char[] stored = this.reader.ReadChars(signature.Length);
			if (new string(stored) != signature)
			{
				return false;
			}
			this.reader.ReadUInt16();
			this.reader.ReadInt32();
			string assemblyName = this.reader.ReadString();
			this.rootAssembly = AssemblyNames.LoadAssembly(assemblyName, true);
			if (this.rootAssembly == null)
			{
				this.rootAssembly = obj.GetType().Assembly;
			}
			this.rootNamespace = this.reader.ReadString();
			return true;
		}

		public void Dispose()
		{
			// The stream belongs to the caller and stays open.
		}

		public bool CanSerialize(string name)
		{
			return true;
		}

		public bool Serialize(string name, ref bool value, bool defaultValue)
		{
			value = this.reader.ReadBoolean();
			return true;
		}

		bool IPersistBase.Serialize(string name, ref int value, int defaultValue)
		{
			value = this.reader.ReadInt32();
			return true;
		}

		bool IPersistBase.Serialize(string name, ref short value, short defaultValue)
		{
			value = this.reader.ReadInt16();
			return true;
		}

		bool IPersistBase.Serialize(string name, ref double value, double defaultValue)
		{
			value = this.reader.ReadDouble();
			return true;
		}

		bool IPersistBase.Serialize(string name, ref float value, float defaultValue)
		{
			value = this.reader.ReadSingle();
			return true;
		}

		public bool Serialize(string name, ref string value)
		{
			value = this.reader.ReadByte() != 0 ? this.reader.ReadString() : null;
			return true;
		}

		bool IPersistBase.Serialize(string name, ref Color value)
		{
			value = this.ReadColor();
			return true;
		}

		bool IPersistBase.Serialize(string name, ref Point value)
		{
			int x = this.reader.ReadInt32();
			value = new Point(x, this.reader.ReadInt32());
			return true;
		}

		bool IPersistBase.Serialize(string name, ref Image value)
		{
			int length = this.reader.ReadInt32();
			if (length == 0)
			{
				value = null;
			}
			else
			{
				// The image keeps reading from its stream, so the stream is not closed here.
				value = Image.FromStream(new MemoryStream(this.reader.ReadBytes(length)));
			}
			return true;
		}

		bool IPersistBase.Serialize(string name, ref Font value)
		{
			long id = this.reader.ReadInt64();
			if (id == 0)
			{
				value = null;
				return true;
			}
			Font known = this.objects.GetObject(id) as Font;
			if (known != null)
			{
				value = known;
				return true;
			}
			int fixedField = 1;
			string fontName = null;
			float size = 8f;
			((IPersistBase)this).Serialize(name, ref fixedField, 1);
			this.Serialize(name, ref fontName);
			((IPersistBase)this).Serialize(name, ref size, 8f);
			FontStyle style = (FontStyle)this.SerializeEnum(name, FontStyle.Regular, FontStyle.Regular);
			value = new Font(fontName, size, style, GraphicsUnit.Point);
			this.objects.RegisterObject(value, id);
			return true;
		}

		public Enum SerializeEnum(string name, Enum value, Enum defaultValue)
		{
			Type enumType = (value != null ? value : defaultValue).GetType();
			if (Enum.GetUnderlyingType(enumType) == typeof(int))
			{
				return (Enum)Enum.ToObject(enumType, this.reader.ReadInt32());
			}
			return (Enum)Enum.ToObject(enumType, this.reader.ReadInt64());
		}

		Enum IPersistBase.Serialize(string name, Enum value, Enum defaultValue)
		{
			return this.SerializeEnum(name, value, defaultValue);
		}

		/// <summary>
		/// Reads an object written by BinaryPersister.Serialize. A core name stands for a type the
		/// stream does not name; it is looked up in the root namespace.
		/// </summary>
		public object Serialize(string name, object value, string coreName, ObjFlags flags)
		{
			long id = this.reader.ReadInt64();
			if (id == 0)
			{
				return null;
			}
			object known = this.objects.GetObject(id);
			if (known != null)
			{
				return known;
			}
			if (coreName != null)
			{
				flags |= ObjFlags.CoreIgnored;
			}
			return this.ReadObjectBody(id, value, coreName, flags);
		}

		/// <summary>
		/// Kind bytes as written: 2 collection (type info and items, then the kind of the rest), 4
		/// array, 0 persistable (type info unless the collection gave it, then the body), 3 and 5
		/// nothing more.
		/// </summary>
		private object ReadObjectBody(long id, object value, string coreName, ObjFlags flags)
		{
			bool typed = false;
			byte kind = this.reader.ReadByte();
			if (kind == 2)
			{
				Type type = this.ReadTypeInfo(flags, coreName, value);
				value = this.Ensure(value, type);
				this.Register(value, id);
				typed = true;
				// The writer writes no items for an object that is not enumerable.
				if (value is System.Collections.IEnumerable || (value == null && type != null && typeof(System.Collections.IEnumerable).IsAssignableFrom(type)))
					this.ReadEnumerable(value);
				kind = this.reader.ReadByte();
			}
			if (kind == 4)
			{
				value = this.ReadArray(value);
				this.Register(value, id);
				return value;
			}
			if (kind == 0)
			{
				if (!typed)
				{
					value = this.Ensure(value, this.ReadTypeInfo(flags, coreName, value));
					this.Register(value, id);
				}
				IPersistable persistable = value as IPersistable;
				if (persistable != null)
				{
					persistable.Serialize(false, this);
				}
			}
			return value;
		}

		private void Register(object value, long id)
		{
			if (value != null && id != 0)
			{
				this.objects.RegisterObject(value, id);
			}
		}

		/// <summary>
		/// Keeps the current object when it has the stored type; otherwise one is created.
		/// </summary>
		private object Ensure(object value, Type type)
		{
			if (type == null || (value != null && type.IsInstanceOfType(value)))
			{
				return value;
			}
			object created = AssemblyNames.CreateObject(type, this.CreateObjectDelegate, this.rootAssembly);
			return created != null ? created : value;
		}

		private Type ReadTypeInfo(ObjFlags flags, string coreName, object value)
		{
			long id = this.reader.ReadInt64();
			bool full = this.reader.ReadBoolean();
			Type type = this.objects.GetObject(id) as Type;
			if (type != null)
			{
				return type;
			}
			if (full)
			{
				long assemblyId = this.reader.ReadInt64();
				Assembly assembly = this.objects.GetObject(assemblyId) as Assembly;
				if (assembly == null)
				{
					string assemblyName = this.reader.ReadString();
					if (assemblyName.Length != 0)
					{
						assembly = AssemblyNames.LoadAssembly(assemblyName, (this.Flags & PersFlags.AssemblyQualified) != 0 || assemblyName.IndexOf(',') >= 0);
					}
					if (assembly == null)
					{
						assembly = this.rootAssembly;
					}
					this.objects.RegisterObject(assembly, assemblyId);
				}
				string typeNamespace = this.reader.ReadString();
				type = AssemblyNames.GetType(assembly, typeNamespace + this.reader.ReadString());
			}
			else
			{
				if (coreName != null)
				{
					type = AssemblyNames.GetType(this.rootAssembly, this.rootNamespace + "." + coreName);
				}
				if (type == null && value != null)
				{
					type = value.GetType();
				}
			}
			this.Register(type, id);
			return type;
		}

		private Type ReadType()
		{
			return this.ReadTypeInfo(ObjFlags.None, null, null);
		}

		/// <summary>
		/// Items follow a type code, each preceded by byte 1, until byte 0. An IListPersist puts
		/// each item at its stored indexes; other collections are emptied and refilled.
		/// </summary>
		private void ReadEnumerable(object collection)
		{
			this.reader.ReadInt16();
			Type itemType = null;
			if (collection != null)
			{
				PropertyInfo indexer = collection.GetType().GetProperty("Item", new Type[] { typeof(int) });
				if (indexer != null)
				{
					itemType = indexer.PropertyType;
				}
			}
			IListPersist listPersist = collection as IListPersist;
			if (listPersist == null && collection != null)
			{
				AssemblyNames.ClearItems(collection);
			}
			while (this.reader.ReadByte() == 1)
			{
				if (listPersist != null)
				{
					int[] indexes = (int[])this.Serialize(null, null, null, ObjFlags.NoLength);
					if (indexes == null)
					{
						continue;
					}
					object item = listPersist.ItemFromIndex(indexes);
					object read = this.ReadValue(item, itemType, false);
					if (read != item)
					{
						listPersist.SetItem(indexes, read);
					}
				}
				else
				{
					object item = this.ReadValue(null, itemType, false);
					if (collection != null && item != null)
					{
						AssemblyNames.AddItem(collection, item);
					}
				}
			}
		}

		/// <summary>
		/// One dimension and its length follow the optional element type. Elements of an existing
		/// array of the same type are read into, so objects already there are kept.
		/// </summary>
		private object ReadArray(object value)
		{
			TypeCode typeCode = TypeCode.Object;
			Type elementType = null;
			bool hasElementType = this.reader.ReadBoolean();
			if (hasElementType)
			{
				typeCode = (TypeCode)this.reader.ReadInt16();
				elementType = typeCode == TypeCode.Object ? this.ReadType() : TypeFromCode(typeCode);
			}
			this.reader.ReadInt32();
			int length = this.reader.ReadInt32();
			Array existing = value as Array;
			Array array = Array.CreateInstance(elementType != null ? elementType : typeof(object), length);
			for (int i = 0; i < length; i++)
			{
				object item;
				if (typeCode == TypeCode.Int32)
				{
					item = this.reader.ReadInt32();
				}
				else if (typeCode == TypeCode.Double)
				{
					item = this.reader.ReadDouble();
				}
				else
				{
					object current = existing != null && i < existing.Length ? existing.GetValue(i) : null;
					item = this.ReadValue(current, elementType, hasElementType);
				}
				array.SetValue(item, i);
			}
			return array;
		}

		private static Type TypeFromCode(TypeCode typeCode)
		{
			switch (typeCode)
			{
			case TypeCode.Boolean: return typeof(bool);
			case TypeCode.Char: return typeof(char);
			case TypeCode.SByte: return typeof(sbyte);
			case TypeCode.Byte: return typeof(byte);
			case TypeCode.Int16: return typeof(short);
			case TypeCode.UInt16: return typeof(ushort);
			case TypeCode.Int32: return typeof(int);
			case TypeCode.UInt32: return typeof(uint);
			case TypeCode.Int64: return typeof(long);
			case TypeCode.UInt64: return typeof(ulong);
			case TypeCode.Single: return typeof(float);
			case TypeCode.Double: return typeof(double);
			case TypeCode.Decimal: return typeof(decimal);
			case TypeCode.DateTime: return typeof(DateTime);
			case TypeCode.String: return typeof(string);
			}
			return typeof(object);
		}

		/// <summary>
		/// Reads one value as WriteValue wrote it; the type code is stored only when asked for.
		/// </summary>
		private object ReadValue(object value, Type type, bool readTypeCode)
		{
			TypeCode typeCode;
			if (readTypeCode)
			{
				typeCode = (TypeCode)this.reader.ReadInt16();
			}
			else if (type != null)
			{
				typeCode = Type.GetTypeCode(type);
			}
			else
			{
				typeCode = value != null ? Type.GetTypeCode(value.GetType()) : TypeCode.Object;
			}
			switch (typeCode)
			{
			case TypeCode.Empty: return null;
			case TypeCode.Boolean: return this.reader.ReadBoolean();
			case TypeCode.Byte: return this.reader.ReadByte();
			case TypeCode.SByte: return this.reader.ReadSByte();
			case TypeCode.Char: return this.reader.ReadChar();
			case TypeCode.Int16: return this.ToType(this.reader.ReadInt16(), type);
			case TypeCode.UInt16: return this.ToType(this.reader.ReadUInt16(), type);
			case TypeCode.Int32: return this.ToType(this.reader.ReadInt32(), type);
			case TypeCode.UInt32: return this.ToType(this.reader.ReadUInt32(), type);
			case TypeCode.Int64: return this.ToType(this.reader.ReadInt64(), type);
			case TypeCode.UInt64: return this.ToType(this.reader.ReadUInt64(), type);
			case TypeCode.Single: return this.reader.ReadSingle();
			case TypeCode.Double: return this.reader.ReadDouble();
			case TypeCode.Decimal: return this.reader.ReadDecimal();
			case TypeCode.DateTime: return DateTime.FromOADate(this.reader.ReadDouble());
			case TypeCode.String: return this.reader.ReadString();
			case TypeCode.Object: break;
			default: return value;
			}
			byte marker = this.reader.ReadByte();
			switch (marker)
			{
			case 0:
			{
				Type enumType = this.ReadType();
				object number = this.ReadValue(null, Enum.GetUnderlyingType(enumType), readTypeCode);
				return Enum.ToObject(enumType, number);
			}
			case 1:
				if (type == typeof(Color) || (type == null && value is Color))
				{
					return this.ReadColor();
				}
				if (value == null && type != null)
				{
					value = AssemblyNames.CreateObject(type, this.CreateObjectDelegate, this.rootAssembly);
				}
				return this.ReadObjectBody(0, value, null, ObjFlags.None);
			case 4:
			{
				int x = this.reader.ReadInt32();
				return new Point(x, this.reader.ReadInt32());
			}
			case 3:
				return this.ReadArray(value);
			default:
				return this.Serialize(null, value, null, ObjFlags.None);
			}
		}

		/// <summary>
		/// Integers read for an enum type come back as that enum.
		/// </summary>
		private object ToType(object number, Type type)
		{
			if (type != null && type.IsEnum)
			{
				return Enum.ToObject(type, number);
			}
			return number;
		}

		/// <summary>
		/// Two marker bytes, then -2 for empty, -1 for ARGB bytes, or a known colour.
		/// </summary>
		private Color ReadColor()
		{
			this.reader.ReadByte();
			this.reader.ReadByte();
			short code = this.reader.ReadInt16();
			if (code == -2)
			{
				return Color.Empty;
			}
			if (code == -1)
			{
				byte a = this.reader.ReadByte();
				byte r = this.reader.ReadByte();
				byte g = this.reader.ReadByte();
				return Color.FromArgb(a, r, g, this.reader.ReadByte());
			}
			return Color.FromKnownColor((KnownColor)code);
		}
	}
}
