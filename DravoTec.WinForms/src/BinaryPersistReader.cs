/*
 * Writes an object graph to a binary stream through the IPersistBase callbacks and provides a
 * reader that decodes part of that format. BinaryPersister expects Start to be called first to
 * write the header; primitives then go out at fixed width, while objects and fonts go out as an id
 * from one ObjectIDGenerator followed by a body only the first time that object is seen. Types and
 * assemblies get ids from the same generator, so their names are written once and later uses carry
 * only the id. ObjectIdMap is the id-to-object table for the reverse direction.
 * BinaryPersistReader reads two bytes for each byte except inside ReadString.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using DravoTec.WinForms.Internal;
using System.Drawing;

namespace DravoTec.WinForms
{
	#region Object map

	/// <summary>
	/// Id-to-object table: looking up an id that was never registered gives null, and registering
	/// an id again replaces the earlier object. The selector and context passed to the constructor
	/// are not stored.
	/// </summary>
	internal sealed class ObjectIdMap
	{
		private System.Collections.Generic.Dictionary<long, object> objects;

		public ObjectIdMap(ISurrogateSelector selector, StreamingContext context)
		{
			this.objects = new System.Collections.Generic.Dictionary<long, object>();
		}

		public object GetObject(long id)
		{
			object obj;
			this.objects.TryGetValue(id, out obj);
			return obj;
		}

		public void RegisterObject(object obj, long id)
		{
			this.objects[id] = obj;
		}
	}
	#endregion

	#region BinWriter

	/// <summary>
	/// Writes values in call order with no field names, so a reader must make the same calls in the
	/// same order. The name and default arguments of the Serialize overloads are never written.
	/// </summary>
	internal sealed class BinaryPersister : SerializerBase, IPersistBase
	{
		private BinaryWriter writer;

		private ObjectIDGenerator idGenerator;

		private Assembly rootAssembly;

		public BinaryPersister(Stream stream)
		{
			this.writer = new BinaryWriter(stream);
			this.idGenerator = new ObjectIDGenerator();
			// GetAssemblyName passes this flag on as a bool to AssemblyNames.GetAssemblyName for
			// every assembly name written.
			this.Flags |= PersFlags.AssemblyQualified;
		}

		private string GetAssemblyName(Assembly assembly)
		{
			return AssemblyNames.GetAssemblyName(assembly, (this.Flags & PersFlags.AssemblyQualified) != 0);
		}

		/// <summary>
		/// Written at BinaryWriter's fixed widths: bool 1 byte, int 4, short 2, double 8, float 4,
		/// always, even when equal to the default.
		/// </summary>
		public bool Serialize(string name, ref bool value, bool defaultValue)
		{
			this.writer.Write(value);
			return true;
		}

		bool IPersistBase.Serialize(string name, ref int value, int defaultValue)
		{
			this.writer.Write(value);
			return true;
		}

		bool IPersistBase.Serialize(string name, ref short value, short defaultValue)
		{
			this.writer.Write(value);
			return true;
		}

		bool IPersistBase.Serialize(string name, ref double value, double defaultValue)
		{
			this.writer.Write(value);
			return true;
		}

		bool IPersistBase.Serialize(string name, ref float value, float defaultValue)
		{
			this.writer.Write(value);
			return true;
		}

		/// <summary>
		/// A presence byte (1 or 0) comes first, so null writes a single 0 byte and an empty string
		/// writes 1 followed by a zero length prefix.
		/// </summary>
		public bool Serialize(string name, ref string value)
		{
			byte hasValue = 0;
			if (value != null)
			{
				hasValue = 1;
			}
			this.writer.Write(hasValue);
			if (value != null)
			{
				this.writer.Write(value);
			}
			return true;
		}

		/// <summary>
		/// Two constant 1 bytes, then a short: the KnownColor value for system colors, -1 followed
		/// by A, R, G, B bytes for any other color, or -2 for Color.Empty. For example,
		/// Color.FromArgb(255, 10, 20, 30) is not a system color, so it writes -1 and then the
		/// bytes 255, 10, 20, 30.
		/// </summary>
		bool IPersistBase.Serialize(string name, ref Color value)
		{
			this.writer.Write((byte)1);
			this.writer.Write((byte)1);
			if (!value.IsEmpty)
			{
				if (value.IsSystemColor)
				{
					this.writer.Write((short)value.ToKnownColor());
				}
				else
				{
					this.writer.Write((short)(-1));
					this.writer.Write(value.A);
					this.writer.Write(value.R);
					this.writer.Write(value.G);
					this.writer.Write(value.B);
				}
			}
			else
			{
				this.writer.Write((short)(-2));
			}
			return true;
		}

		bool IPersistBase.Serialize(string name, ref Point value)
		{
			this.writer.Write(value.X);
			this.writer.Write(value.Y);
			return true;
		}

		/// <summary>
		/// The image is saved in its own format, and again as PNG if that save throws
		/// ArgumentException or COMException; the bytes go out with an int length prefix. Null
		/// writes only a length of 0.
		/// </summary>
		bool IPersistBase.Serialize(string name, ref Image value)
		{
			bool result;
			if (value != null)
			{
				MemoryStream memoryStream = new MemoryStream();
				try
				{
					value.Save(memoryStream, value.RawFormat);
				}
				catch (ArgumentException)
				{
					value.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
				}
				catch (System.Runtime.InteropServices.COMException)
				{
					value.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
				}
				byte[] array = memoryStream.ToArray();
				this.writer.Write(array.Length);
				this.writer.Write(array);
			}
			else
			{
				this.writer.Write(0);
			}
			result = true;
			return result;
		}

		/// <summary>
		/// After the id, the body is written only on first sight: an int 1, the name, the size in
		/// points as a float, and the style. A null font writes id 0 and nothing else.
		/// </summary>
		bool IPersistBase.Serialize(string name, ref Font value)
		{
			if (this.WriteObjectId(value))
			{
				FontStyle style = value.Style;
				string fontName = value.Name;
				int fixedField = 1;
				float sizeInPoints = value.SizeInPoints;
				((IPersistBase)this).Serialize(name, ref fixedField, 1);
				this.Serialize(name, ref fontName);
				((IPersistBase)this).Serialize(name, ref sizeInPoints, 8f);
				this.SerializeEnum(name, style, FontStyle.Regular);
			}
			return true;
		}

		/// <summary>
		/// Enums backed by int take 4 bytes; every other underlying type is widened to 8 bytes, so
		/// even a byte-backed enum writes a long.
		/// </summary>
		public Enum SerializeEnum(string name, Enum value, Enum defaultValue)
		{
			if (Enum.GetUnderlyingType(value.GetType()) == typeof(int))
			{
				this.writer.Write(Convert.ToInt32(value, this.Culture));
			}
			else
			{
				this.writer.Write(Convert.ToInt64(value, this.Culture));
			}
			return value;
		}

		Enum IPersistBase.Serialize(string name, Enum value, Enum defaultValue)
		{
			return this.SerializeEnum(name, value, defaultValue);
		}

		/// <summary>
		/// A non-null coreName adds CoreIgnored, which keeps WriteTypeInfo from writing assembly,
		/// namespace and name for this object's type.
		/// </summary>
		public object Serialize(string name, object value, string coreName, ObjFlags flags)
		{
			if (this.WriteObjectId(value))
			{
				if (coreName != null)
				{
					flags |= ObjFlags.CoreIgnored;
				}
				this.WriteObjectBody(name, value, flags);
			}
			return value;
		}

		/// <summary>
		/// Header layout: the signature characters with no length prefix, so a reader must know
		/// their count, then a zero ushort, a zero int, the root assembly name and the root
		/// namespace (empty when null). The root assembly is kept so that types from it later write
		/// an empty assembly name.
		/// </summary>
		public bool Start(object obj, string signature, PersFlags flags)
		{
			ushort reserved16 = 0;
			int reserved32 = 0;
			this.writer.Write(signature.ToCharArray());
			this.writer.Write(reserved16);
			this.writer.Write(reserved32);
			Type type = obj.GetType();
			this.rootAssembly = type.Assembly;
			this.writer.Write(this.GetAssemblyName(this.rootAssembly));
			string rootNamespace = type.Namespace;
			if (rootNamespace == null)
			{
				rootNamespace = string.Empty;
			}
			this.writer.Write(rootNamespace);
			return true;
		}

		/// <summary>
		/// Only flushes; the BinaryWriter is not disposed, so the underlying stream is not closed
		/// here.
		/// </summary>
		public void Dispose()
		{
			this.writer.Flush();
		}

		public bool CanSerialize(string name)
		{
			return true;
		}

		/// <summary>
		/// ObjectIDGenerator ids start at 1, so id 0 marks null. The result is true only for a
		/// non-null object seen for the first time, which tells callers to write its body.
		/// </summary>
		private bool WriteObjectId(object obj)
		{
			bool result;
			if (obj == null)
			{
				this.writer.Write(0L);
				result = false;
			}
			else
			{
				bool firstTime;
				long id = this.idGenerator.GetId(obj, out firstTime);
				this.writer.Write(id);
				result = firstTime;
			}
			return result;
		}

		/// <summary>
		/// Writes the type id and a core-info flag. Assembly id, assembly name (first time only),
		/// namespace and the rest of the full name follow only for a new type with core info. For
		/// type A.B.Widget the namespace is "A.B" and the rest is ".Widget", leading dot included.
		/// A type first met under CoreIgnored is still registered, so later uses write no names
		/// either.
		/// </summary>
		private bool WriteTypeInfo(Type type, out long id, ObjFlags flags)
		{
			bool isNewType;
			id = this.idGenerator.GetId(type, out isNewType);
			this.writer.Write(id);
			bool withCoreInfo = (flags & ObjFlags.CoreIgnored) == 0;
			this.writer.Write(withCoreInfo);
			if (isNewType && withCoreInfo)
			{
				bool isNewAssembly;
				Assembly assembly = type.Assembly;
				long assemblyId = this.idGenerator.GetId(assembly, out isNewAssembly);
				this.writer.Write(assemblyId);
				if (isNewAssembly)
				{
					if (assembly != this.rootAssembly)
					{
						this.writer.Write(this.GetAssemblyName(assembly));
					}
					else
					{
						this.writer.Write(string.Empty);
					}
				}
				string typeNamespace = type.Namespace;
				this.writer.Write(typeNamespace);
				string value = type.FullName.Substring(typeNamespace.Length);
				this.writer.Write(value);
			}
			return isNewType;
		}

		private bool WriteType(Type type)
		{
			long id;
			return this.WriteTypeInfo(type, out id, ObjFlags.None);
		}

		/// <summary>
		/// A value that is not IEnumerable writes nothing, not even the type code. Element type
		/// comes from an int indexer named Item, or stays Object. Each element is preceded by byte
		/// 1 and the run ends with byte 0. For IListPersist values an index array is written first;
		/// a null index array skips the element value.
		/// </summary>
		private void WriteEnumerable(Type type, object value)
		{
			System.Collections.IEnumerable enumerable = value as System.Collections.IEnumerable;
			IListPersist listPersist = value as IListPersist;
			if (enumerable == null)
			{
				return;
			}
			TypeCode typeCode = TypeCode.Object;
			Type itemType = null;
			PropertyInfo defaultMemberProperty = type.GetProperty("Item", new Type[]
			{
				typeof(int)
			});
			if (defaultMemberProperty != null)
			{
				itemType = defaultMemberProperty.PropertyType;
				typeCode = Type.GetTypeCode(itemType);
			}
			this.writer.Write((short)typeCode);
			System.Collections.IEnumerator enumerator = enumerable.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					object current = enumerator.Current;
					this.writer.Write((byte)1);
					object obj = current;
					bool writedim = true;
					if (listPersist != null)
					{
						int[] array;
						listPersist.EnumeratedItemToIndex(current, out array, out obj);
						this.Serialize(null, array, null, ObjFlags.NoLength);
						if (array == null)
						{
							writedim = false;
						}
					}
					if (writedim)
					{
						this.WriteValue(obj, itemType, null, false);
					}
				}
			}
			finally
			{
				System.IDisposable disposable = enumerator as System.IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			this.writer.Write((byte)0);
		}

		/// <summary>
		/// Layout: has-element-type bool, element type code, the element type when that code is
		/// Object, a constant rank of 1, then the length of dimension 0. For new int[] { 7, 9 }
		/// this gives true, 9 (Int32), the type record is skipped, 1, 2, 7, 9. Other element types
		/// are written one by one through WriteValue.
		/// </summary>
		private void WriteArray(Type type, object value)
		{
			TypeCode typeCode = TypeCode.Object;
			Type elementType = null;
			Array array = (Array)value;
			bool hasElementType = type.HasElementType;
			this.writer.Write(hasElementType);
			if (hasElementType)
			{
				elementType = type.GetElementType();
				typeCode = Type.GetTypeCode(elementType);
				this.writer.Write((short)typeCode);
				if (typeCode == TypeCode.Object)
				{
					this.WriteType(elementType);
				}
			}
			int num = 1;
			this.writer.Write(num);
			num = array.GetLength(0);
			this.writer.Write(num);
			if (typeCode == TypeCode.Int32)
			{
				int[] intValues = (int[])value;
				for (int j = 0; j < num; j++)
				{
					this.writer.Write(intValues[j]);
				}
			}
			else if (typeCode == TypeCode.Double)
			{
				double[] doubleValues = (double[])value;
				for (int i = 0; i < num; i++)
				{
					this.writer.Write(doubleValues[i]);
				}
			}
			else
			{
				System.Collections.IEnumerator enumerator = array.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						object obj = enumerator.Current;
						this.WriteValue(obj, elementType, null, hasElementType);
					}
				}
				finally
				{
					System.IDisposable disposable = enumerator as System.IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Tag bytes: 2 for a collection (type info, then its elements), 4 for a length-free array,
		/// 0 for IPersistable (type info unless already written, then its own Serialize), and 3 or
		/// 5 when nothing else follows. A collection that is also IPersistable writes tag 2 and its
		/// elements, then tag 0 and the persistable data.
		/// </summary>
		private void WriteObjectBody(string name, object value, ObjFlags flags)
		{
			long id;
			bool typeInfoWritten = false;
			Type type = value.GetType();
			if ((flags & ObjFlags.Collection) != 0)
			{
				this.writer.Write((byte)2);
				this.WriteTypeInfo(type, out id, flags);
				typeInfoWritten = true;
				this.WriteEnumerable(type, value);
			}
			if ((flags & ObjFlags.NoLength) != 0)
			{
				this.writer.Write((byte)4);
				this.WriteArray(type, value);
				return;
			}
			IPersistable persistable = value as IPersistable;
			if (persistable != null)
			{
				this.writer.Write((byte)0);
				if (!typeInfoWritten)
				{
					this.WriteTypeInfo(type, out id, flags);
				}
				persistable.Serialize(true, this);
			}
			else if ((flags & ObjFlags.Collection) != 0)
			{
				this.writer.Write((byte)3);
			}
			else
			{
				this.writer.Write((byte)5);
			}
		}

		/// <summary>
		/// Null gives TypeCode.Empty and writes nothing after the type code; without a type code it
		/// is written as a reference with id 0, which reads back as null.
		/// </summary>
		private void WriteValue(object value, Type type, string name, bool writeTypeCode)
		{
			TypeCode typeCode;
			if (value == null)
			{
				typeCode = TypeCode.Empty;
				if (!writeTypeCode)
				{
					this.writer.Write((byte)2);
					this.Serialize(name, value, null, ObjFlags.None);
					return;
				}
			}
			else
			{
				if (type == null)
				{
					type = value.GetType();
				}
				typeCode = Type.GetTypeCode(type);
			}
			if (writeTypeCode)
			{
				this.writer.Write((short)typeCode);
			}
			// Type.GetTypeCode reports an enum's underlying code, so enum values land in these
			// primitive cases. Codes outside this switch, Empty included, write nothing after the
			// optional type code.
			switch (typeCode)
			{
			case TypeCode.Boolean:
				this.writer.Write((bool)value);
				return;
			case TypeCode.Byte:
				this.writer.Write((byte)value);
				return;
			case TypeCode.SByte:
				this.writer.Write((sbyte)value);
				return;
			case TypeCode.Char:
				this.writer.Write((char)value);
				return;
			case TypeCode.Int16:
				this.writer.Write((short)value);
				return;
			case TypeCode.UInt16:
				this.writer.Write((ushort)value);
				return;
			case TypeCode.Int32:
				this.writer.Write((int)value);
				return;
			case TypeCode.UInt32:
				this.writer.Write((uint)value);
				return;
			case TypeCode.Int64:
				this.writer.Write((long)value);
				return;
			case TypeCode.UInt64:
				this.writer.Write((ulong)value);
				return;
			case TypeCode.Single:
				this.writer.Write((float)value);
				return;
			case TypeCode.Double:
				this.writer.Write((double)value);
				return;
			case TypeCode.Decimal:
				this.writer.Write((decimal)value);
				return;
			case TypeCode.DateTime:
			{
				DateTime dateTime = (DateTime)value;
				// DateTime is written as the double from DrawingHelpers.ToOleDate rather than as
				// ticks.
				this.writer.Write(DrawingHelpers.ToOleDate(dateTime));
				return;
			}
			case TypeCode.String:
				this.writer.Write((string)value);
				return;
			case TypeCode.Object:
				break;
			default:
				return;
			}
			if (type.IsEnum)
			{
				this.writer.Write((byte)0);
				this.WriteType(type);
				this.WriteValue(value, Enum.GetUnderlyingType(type), name, writeTypeCode);
				return;
			}
			if (type.IsValueType)
			{
				// Color and other structs share tag 1, so a reader must tell them apart by type.
				// Point gets tag 4 and its two ints.
				if (value is Color)
				{
					Color color = (Color)value;
					this.writer.Write((byte)1);
					((IPersistBase)this).Serialize(name, ref color);
					return;
				}
				if (value is Point)
				{
					Point point = (Point)value;
					this.writer.Write((byte)4);
					this.writer.Write(point.X);
					this.writer.Write(point.Y);
					return;
				}
				this.writer.Write((byte)1);
				this.WriteObjectBody(name, value, ObjFlags.None);
				return;
			}
			// Arrays are written inline with tag 3 and no object id, so the same array met twice
			// is written twice.
			if (type.IsArray)
			{
				this.writer.Write((byte)3);
				this.WriteArray(type, value);
				return;
			}
			// Other reference types get tag 2 and go through the id path, so a repeated reference
			// becomes just its id.
			this.writer.Write((byte)2);
			this.Serialize(name, value, null, ObjFlags.None);
		}
	}
	#endregion

	#region BinReader
	/// <summary>
	/// Byte reads consume a little-endian Int16 and keep its low byte, except while ReadString
	/// runs, when they read single bytes.
	/// </summary>
	internal sealed class BinaryPersistReader : BinaryReader
	{
		private bool readingString;

		public BinaryPersistReader(Stream stream) : base(stream)
		{
		}

		public override byte ReadByte()
		{
			if (this.readingString)
			{
				return base.ReadByte();
			}
			// For example, the bytes 0x02, 0x01 read as 0x0102 and return 0x02.
			return (byte)base.ReadInt16();
		}

		public override byte[] ReadBytes(int count)
		{
			byte[] array;
			if (this.readingString)
			{
				array = base.ReadBytes(count);
			}
			else
			{
				// Each of the count bytes costs two stream bytes, so reading 3 bytes advances the
				// stream by 6.
				array = new byte[count];
				for (int i = 0; i < count; i++)
				{
					array[i] = (byte)base.ReadInt16();
				}
			}
			return array;
		}

		public override string ReadString()
		{
			// The flag makes any byte reads done by the base string read, such as its length
			// prefix, take one byte each.
			this.readingString = true;
			string result = base.ReadString();
			this.readingString = false;
			return result;
		}
	}
	#endregion
}
