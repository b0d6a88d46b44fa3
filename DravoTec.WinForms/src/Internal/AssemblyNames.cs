namespace DravoTec.WinForms.Internal
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Reflection;

	/// <summary>
	/// Type, assembly and collection helpers shared by the persisters: how a stored type or
	/// assembly name is found again, how objects are created while reading and how items are put
	/// back into collections.
	/// </summary>
	internal static class AssemblyNames
	{
		/// <summary>
		/// True when values of the type are stored as text through their TypeConverter instead of
		/// member by member.
		/// </summary>
		internal static bool Serializable(Type type)
		{
			if (type == null || typeof(IPersistable).IsAssignableFrom(type))
				return false;
			TypeConverter converter = TypeDescriptor.GetConverter(type);
			return converter != null && converter.CanConvertFrom(typeof(string)) && converter.CanConvertTo(typeof(string));
		}

		/// <summary>
		/// The name stored for an assembly: its full display name when versions are required,
		/// otherwise its simple name.
		/// </summary>
		internal static string GetAssemblyName(Assembly assembly, bool withVersion)
		{
			if (withVersion)
				return assembly.FullName;
			return assembly.GetName().Name;
		}

		/// <summary>
		/// Drops the version, culture and key qualifiers from an assembly or resource name stored at
		/// design time, leaving the name the running program loads.
		/// </summary>
		internal static string ToRuntimeName(string name)
		{
			if (name == null)
				return null;
			int comma = name.IndexOf(',');
			if (comma >= 0)
				name = name.Substring(0, comma);
			return name.Trim();
		}

		/// <summary>
		/// Loads an assembly by its stored name; a simple name that does not load is looked up among
		/// the assemblies already loaded.
		/// </summary>
		internal static Assembly LoadAssembly(string name, bool qualified)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			try
			{
				return Assembly.Load(qualified ? name : ToRuntimeName(name));
			}
			catch (System.IO.IOException)
			{
			}
			catch (BadImageFormatException)
			{
			}
			string simple = ToRuntimeName(name);
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (string.Compare(assembly.GetName().Name, simple, StringComparison.OrdinalIgnoreCase) == 0)
					return assembly;
			}
			return null;
		}

		/// <summary>
		/// Finds a type by its full name, first in the given assembly, then anywhere; when the name
		/// only carries the namespace of the owner, a type of the same simple name in that assembly
		/// is taken.
		/// </summary>
		internal static Type GetType(Assembly assembly, string typeName)
		{
			if (typeName == null)
				return null;
			Type type = null;
			if (assembly != null)
				type = assembly.GetType(typeName, false, true);
			if (type == null)
				type = Type.GetType(typeName, false, true);
			if (type == null && assembly != null)
			{
				string simpleName = typeName.Substring(typeName.LastIndexOf('.') + 1);
				foreach (Type candidate in assembly.GetTypes())
				{
					if (candidate.Name == simpleName && !candidate.IsNested)
						return candidate;
				}
			}
			return type;
		}

		/// <summary>
		/// Creates an object being read. The persister's CreateObject delegate may supply it;
		/// otherwise the type's parameterless constructor, public or not, makes it.
		/// </summary>
		internal static object CreateObject(Type type, EventHandler createObject, Assembly mainAssembly)
		{
			if (type == null || type.IsAbstract || type.IsInterface)
				return null;
			if (createObject != null)
			{
				CreateSerializedObjectEventArgs args = new CreateSerializedObjectEventArgs(type, mainAssembly);
				createObject(null, args);
				if (args.Object != null)
					return args.Object;
			}
			if (type.IsValueType)
				return Activator.CreateInstance(type);
			ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (constructor == null)
				return null;
			return constructor.Invoke(null);
		}

		/// <summary>
		/// Empties a collection before its stored items are read into it.
		/// </summary>
		internal static void ClearItems(object collection)
		{
			IList list = collection as IList;
			if (list != null)
			{
				if (!list.IsFixedSize && !list.IsReadOnly)
					list.Clear();
				return;
			}
			MethodInfo clear = collection.GetType().GetMethod("Clear", Type.EmptyTypes);
			if (clear != null)
				clear.Invoke(collection, null);
		}

		/// <summary>
		/// Appends an item read from the stream to a collection, through IList or its Add method.
		/// </summary>
		internal static void AddItem(object collection, object item)
		{
			IList list = collection as IList;
			if (list != null)
			{
				list.Add(item);
				return;
			}
			foreach (MethodInfo method in collection.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
			{
				if (method.Name != "Add")
					continue;
				ParameterInfo[] parameters = method.GetParameters();
				if (parameters.Length == 1 && parameters[0].ParameterType.IsInstanceOfType(item))
				{
					method.Invoke(collection, new object[] { item });
					return;
				}
			}
		}
	}
}
