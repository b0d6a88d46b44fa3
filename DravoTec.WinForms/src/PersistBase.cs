/*
 * Reads a persisted object tree back into live objects through an abstract source that derived
 * classes supply: the current element's named texts, attributes, child items and nested elements.
 * Scalar `Serialize` overloads turn one named text into a value. `OpenElement` and `CloseElement`
 * move into and out of a nested element using `elementStack`. `SerializeObject` is the central
 * step: it resolves or creates an object from a type name and an optional assembly, fills
 * collections and arrays from child items, and then lets an `IPersistable` read its own members
 * through this same instance. Every object it produces is recorded in `objects`, so later entries
 * can refer back to it by position.
 */
namespace DravoTec.WinForms
{
	using DravoTec.WinForms.Internal;
	using System.Drawing;
	using System.Reflection;
	using System.Collections;
	using System.Globalization;
	using System.Resources;
	using System;
	using System.ComponentModel;

    internal abstract class PersistBase: DravoTec.WinForms.Internal.IPersistBase
    {
		/// <summary>
		/// `currentAssembly` is where type names are resolved. It is swapped while an element names
		/// its own assembly. `ownerAssembly` stays fixed at the owner's assembly and is passed to
		/// object creation.
		/// </summary>
		Assembly currentAssembly, ownerAssembly;
		string namespacePrefix;
		/// <summary>
		/// Saves the previous `currentAssembly` while a nested element's assembly is active.
		/// `SerializeObject` pushes and pops it in pairs.
		/// </summary>
		Stack assemblyStack;

		/// <summary>
		/// Bit 1 decides what a missing entry does: when it is set, the reads leave the caller's
		/// value as it was; when it is clear, they overwrite it with the default. Bit 4 is passed
		/// to assembly loading.
		/// </summary>
		PersFlags persistFlags;

        int fileContents;

        int fileVersion;

        /// <summary>
        /// Passed to every `AssemblyNames.CreateObject` call when an item or object has to be
        /// created.
        /// </summary>
        EventHandler createObjectDelegate;

        /// <summary>
        /// Created on first need and then reused. It is handed to persistable values whose named
        /// element is missing.
        /// </summary>
        NestedPersist nestedPersist;

        System.Globalization.CultureInfo culture;

        /// <summary>
        /// Name prefix built up across nested objects read with object flag bit 1.
        /// `SerializeObject` saves and restores it around each nested read.
        /// </summary>
        string elementText;

        /// <summary>
        /// Holds the elements opened by `OpenElement`, innermost on top. Entries are removed only
        /// by `CloseElement`.
        /// </summary>
        Stack elementStack;

        /// <summary>
        /// Every object produced by `SerializeObject`, in the order it was produced. A reference
        /// entry (object flag bit 2) is an index into this list, and `Start` empties it.
        /// </summary>
        ArrayList objects;

		protected PersistBase() : this( null, null )
        {
		}

        /// <summary>
        /// With a null owner, both assemblies and `namespacePrefix` stay null, so type names are
        /// looked up unprefixed in a null assembly.
        /// </summary>
        protected PersistBase( object owner, CultureInfo culture )
        {
            // A null culture falls back to the thread's current culture. That culture is then used
            // for all number parsing and item conversion below.
            this.culture = culture == null ? CultureInfo.CurrentCulture : culture;
            if( owner != null )
            {
                Type t = owner.GetType();
                this.namespacePrefix = t.Namespace;
                this.namespacePrefix += ".";
                this.currentAssembly = t.Assembly;
                this.ownerAssembly = this.currentAssembly;
            }

            // The initial value 3 has bit 1 set, so by default a missing entry leaves the caller's
            // value untouched.
            this.persistFlags = ( PersFlags )3;
            this.assemblyStack = new Stack();
            this.elementStack = new Stack();
            this.objects = new ArrayList();
        }

		/// <summary>
		/// Returns null when the current element has no entry of that name; every read treats null
		/// as missing. The collection and array readers pass null to get the text of the item they
		/// just extracted.
		/// </summary>
		protected abstract string ReadText( string name );

		protected abstract object ExtractObject( object item );

		protected abstract void ReleaseObject( object item );

		protected abstract string GetObjectTag( object item );

		protected abstract object FindObject( string name );

		protected abstract void ReleaseItem( object item );

		protected abstract string ReadAttribute( string name );

		protected abstract IEnumerable GetChildren();

		/// <summary>
		/// Clears the back-reference list so indices stored in a new source start from zero.
		/// Derived classes are expected to add their own setup.
		/// </summary>
		public virtual bool Start( object target, string source, PersFlags flags )
        {
            this.objects.Clear();
            return true;
        }

        /// <summary>
        /// Releases every element still on the stack, top first, but leaves the stack's contents in
        /// place. It is reached through `Dispose`.
        /// </summary>
        public virtual void ReleaseStack()
        {
		    object item;
            
            //we are about to close all elements
            
            IEnumerator enumerator = this.elementStack.GetEnumerator();

			try
			{
				while( enumerator.MoveNext() )
				{
					item = enumerator.Current;
					if( item != null )
					    this.ReleaseItem( item );
				}
			}
			finally
			{
                IDisposable disposable = enumerator as IDisposable;

				if (disposable != null)
				{
                    disposable.Dispose();
				}
			}
		}

		public void Dispose()
        {
            this.ReleaseStack();
        }

        protected System.Globalization.CultureInfo Culture
        {
            get
            {
                return this.culture;
            }
        }

        protected string GetElementText()
        {
            return this.elementText;
        }

        protected void SetElementText( string text )
        {
            this.elementText = text;
        }

        /// <summary>
        /// Returns true only when the text was present. A missing entry returns false, and the ref
        /// value is reset to the default only when bit 1 of `persistFlags` is clear. The other
        /// scalar overloads follow the same pattern.
        /// </summary>
        public bool Serialize( string name, ref bool value, bool defaultValue )
        {
            string text = this.ReadText( name );

            if( text == null )
            {
                if( ( ( int )persistFlags & 1 ) != 0 )
                    return false;
                value = defaultValue;
                return false;
            }

            DrawingHelpers.TryParseBool( text, out value );
            return true;
        }

        /// <summary>
        /// Parses with `culture`, so "1.234" reads as 1234 under a culture whose group separator is
        /// a period. Text that is not a valid number throws from `int.Parse`.
        /// </summary>
        bool IPersistBase.Serialize( string name, ref int value, int defaultValue )
        {
            string text = this.ReadText( name );
            if( text == null )
            {
                if( ( ( int )persistFlags & 1 ) != 0 )
                    return false;
                value = defaultValue;
                return false;
            }
            value = int.Parse( text, culture );
            return true;
        }

        bool IPersistBase.Serialize( string name, ref short value, short defaultValue )
        {
            string text = this.ReadText( name );
            if( text == null )
            {
                if( ( ( int )persistFlags & 1 ) != 0 )
                    return false;
                value = defaultValue;
                return false;
            }
            value = short.Parse( text, culture );
            return true;
        }

        bool IPersistBase.Serialize( string name, ref double value, double defaultValue )
        {
            string text = this.ReadText( name );
            if( text == null )
            {
                if( ( ( int )persistFlags & 1 ) != 0 )
                    return false;
                value = defaultValue;
                return false;
            }
            value = double.Parse( text, culture );
            return true;
        }

        bool IPersistBase.Serialize( string name, ref float value, float defaultValue )
        {
            string text = this.ReadText( name );
            if( text == null )
            {
                if( ( ( int )persistFlags & 1 ) != 0 )
                    return false;
                value = defaultValue;
                return false;
            }
            value = float.Parse (text, culture);
            return true;
        }

        /// <summary>
        /// On a missing entry with bit 1 clear, the value becomes null. The `Font` reader relies on
        /// this to fall back to "Arial".
        /// </summary>
        public bool Serialize( string name, ref string value )
        {
            string text = this.ReadText( name );
            if( text == null )
            {
                if( ( ( int )persistFlags & 1 ) != 0 )
                    return false;
                value = null;
                return false;
            }
            value = text;
            return true;
        }

        bool IPersistBase.Serialize( string name, ref Color value )
        {
            string text = this.ReadText( name );
            if( text == null )
            {
                if( ( ( int )persistFlags & 1 ) != 0 )
                    return false;
                value = Color.Empty;
                return false;
            }
            value = DrawingHelpers.ParseColor( text );
            return true;
        }

        bool IPersistBase.Serialize( string name, ref Point value )
        {
            string text = this.ReadText( name );
            if( text == null )
            {
                if( ( ( int )persistFlags & 1 ) != 0 )
                    return false;
                value = Point.Empty;
                return false;
            }
            value = DrawingHelpers.ParsePoint( text );
            return true;
        }

        /// <summary>
        /// Reads the entry as a file path and replaces the caller's image with one loaded from that
        /// file. It disposes the old image first, so the caller must not keep using it.
        /// </summary>
        bool IPersistBase.Serialize( string name, ref Image value )
        {
            string fileName = null;
            if (!Serialize(name, ref fileName))
                return false;

            if( value != null )
                value.Dispose();

            value = Image.FromFile( fileName );
            return false;
        }

        /// <summary>
        /// Reads the named nested element, where the font's parts are separate entries. Entries
        /// missing from that element keep the passed font's settings when bit 1 is set; otherwise
        /// they fall back to Arial, size 8 and no style. Returns false without touching the value
        /// when the element does not exist.
        /// </summary>
        bool IPersistBase.Serialize( string name, ref Font value )
        {
            float size;
            bool bold, italic, underline, strikeout;

            if( !OpenElement( name ) )
                return false;

            bold = italic = underline = strikeout = false;
            size = 8;

            //start from the passed font when there is one
            if(value != null)
            {
                name = value.Name;
                bold = value.Bold;
                italic = value.Italic;
                underline = value.Underline;
                strikeout = value.Strikeout;
                size = value.Size;
            }
            else
            {
                name = "Arial";
            }

            // `name` is reused here: it no longer holds the element name but the face name read
            // from inside the element.
            Serialize( "Name", ref name );
            if( name == null )
                name = "Arial";

            ( ( IPersistBase )this ).Serialize( "Size", ref size, 8f );
            Serialize( "Bold", ref bold, false );
            Serialize( "Italic", ref italic, false );
            Serialize( "Underline", ref underline, false );
            Serialize( "Strikeout", ref strikeout, false );

            FontStyle fs = FontStyle.Regular;

            if(bold)
                fs |= FontStyle.Bold;

            if(italic)
                fs |= FontStyle.Italic;

            if(underline)
                fs |= FontStyle.Underline;

            if(strikeout)
                fs |= FontStyle.Strikeout;

            // The size is always taken as points. For example, Bold and Underline both true give
            // `FontStyle.Bold | FontStyle.Underline`.
            value = new Font(name, size, fs, GraphicsUnit.Point);

            CloseElement();

            return true;
        }

        /// <summary>
        /// Parses the text by name, ignoring case, as the type of `value`, so `value` must not be
        /// null. An unknown name throws from `Enum.Parse`.
        /// </summary>
        public Enum ReadEnum( string name, Enum value, Enum defaultValue )
        {
            string s = ReadText( name );
            if( s == null )
            {
                if( ( ( int )persistFlags & 1 ) != 0 )
                    return value;
                return defaultValue;
            }
            return ( Enum )( Enum.Parse( value.GetType(), s, true ) );
        }

        Enum Internal.IPersistBase.Serialize( string name, Enum value, Enum defaultValue )
        {
            return ReadEnum( name, value, defaultValue );
        }

        public object Serialize( string name, object value, string typeName, ObjFlags objFlags )
        {
            return this.SerializeObject( name, value, typeName, objFlags );
        }

        PersFlags Internal.IPersistBase.Flags
        {
            get
            {
                return this.persistFlags;
            }
            set
            {
                this.persistFlags = value;
            }
        }

        int Internal.IPersistBase.FileContents
        {
            get
            {
                return this.fileContents;
            }
            set
            {
                this.fileContents = value;
            }
        }

        int Internal.IPersistBase.FileVersion
        {
            get
            {
                return this.fileVersion;
            }
            set
            {
                fileVersion = value;
            }
        }

        System.Globalization.CultureInfo Internal.IPersistBase.Culture
        {
            get
            {
                return this.culture;
            }
            set
            {
                this.culture = value;
            }
        }

        /// <summary>
        /// True when the current element has an entry of that name, without changing any state.
        /// </summary>
        public bool CanSerialize( string name )
        {
            return this.ReadText( name ) != null;
        }

        EventHandler Internal.IPersistBase.CreateObjectDelegate
        {
            get
            {
                return this.createObjectDelegate;
            }
            set
            {
                this.createObjectDelegate = value;
            }
        }

        /// <summary>
        /// Pushes the element only when both the lookup and the extraction succeed. Each true
        /// result must be matched by one `CloseElement`.
        /// </summary>
        public bool OpenElement( string name )
        {
            object found = this.FindObject( name );
            if( found == null )
                return false;

            object element = this.ExtractObject( found );
            if( element == null )
                return false;

            this.elementStack.Push( element );
            return true;
        }

        /// <summary>
        /// Pops the innermost element and hands it back to the derived class. Calling it with
        /// nothing open throws from `Stack.Pop`.
        /// </summary>
        public void CloseElement()
        {
            object element;
            
            element = this.elementStack.Pop();

            this.ReleaseObject( element );
        }

        /// <summary>
        /// Fills a collection from the current element's ITEM children; the tag is compared
        /// ignoring case. An `IListPersist` target is addressed by index, and any other target is
        /// cleared and refilled. The target itself is returned in both cases.
        /// </summary>
        private object ReadCollection( object target, Type targetType, ObjFlags objFlags )
        {
            IListPersist list = target as IListPersist;
            // Items are read with only bit 64 of the caller's flags kept, so collection and array
            // bits do not carry over to the items.
            ObjFlags itemFlags = objFlags & ( ObjFlags )64;

            if( list != null )
            {
                //lists are addressed through their indexes
                string[] indexNames;
                // The names tell which attributes carry an item's position. For example,
                // `{"row","col"}` with row="2" col="5" fills `indices` as {2,5}.
                int indexCount = list.GetIndexes( out indexNames );
                int[] indices = new int[ indexCount ];

                IEnumerator children = GetChildren().GetEnumerator();

                try
                {
                    while( children.MoveNext() )
                    {
                        object child = children.Current;
                        if( string.Compare( GetObjectTag( child ), "ITEM", true, culture ) != 0 )
                            continue;

                        object element = ExtractObject( child );
                        // Reading stops at the first missing attribute, so an item is used only
                        // when all of its index attributes are present.
                        int count = 0;
                        for( int i = 0; i < indexNames.Length; i++ )
                        {
                            string indexText = ReadAttribute( indexNames[ i ] );
                            if( indexText == null )
                                break;
                            indices[ count++ ] = int.Parse( indexText, culture );
                        }

                        if( count == indexCount )
                        {
                            object item = list.ItemFromIndex( indices );
                            SerializeObject( null, item, null, itemFlags );
                        }

                        ReleaseObject( element );
                    }
                }
                finally
                {
                    IDisposable disposable = children as IDisposable;
                    if( disposable != null )
                    {
                        disposable.Dispose();
                    }
                }
                return target;
            }

            // `targetType` is null unless `SerializeObject` has just resolved the type, so the
            // runtime type of the target is used instead.
            if( targetType == null )
                targetType = target.GetType();

            Type itemType;
            // With bit 512 set, no item type is assumed, and each item must name its own type
            // through attributes.
            if( ( ( int )objFlags & 512 ) != 0 )
                itemType = null;
            else
            {
                //the type of the items comes from the indexer
                PropertyInfo itemProperty = targetType.GetProperty( "Item" );
                // A type without an `Item` property gives no item type, and the collection is
                // returned unchanged without being cleared.
                if( itemProperty == null )
                    return target;
                itemType = itemProperty.PropertyType;
            }

            // Clears first, so the result holds exactly the items read, not the items read
            // appended to the old contents.
            AssemblyNames.ClearItems( target );

            IEnumerator enumerator = GetChildren().GetEnumerator();

            try
            {
                while( enumerator.MoveNext() )
                {
                    object child = enumerator.Current;
                    if( string.Compare( GetObjectTag( child ), "ITEM", true, culture ) != 0 )
                        continue;

                    object element = ExtractObject( child );
                    object item = null;

                    // Types that `AssemblyNames` reports as serializable are converted from the
                    // item's text with their `TypeConverter`. Other types are created and then
                    // read as nested objects.
                    if( itemType != null && AssemblyNames.Serializable( itemType ) )
                    {
                        TypeConverter converter = TypeDescriptor.GetConverter( itemType );
                        string text = ReadText( null );
                        item = converter.ConvertFrom( null, culture, text );
                    }
                    else
                    {
                        if( itemType != null )
                            item = AssemblyNames.CreateObject( itemType, createObjectDelegate, ownerAssembly );
                        item = SerializeObject( null, item, null, itemFlags );
                    }

                    // Items that come back null are skipped rather than added.
                    if( item != null )
                        AssemblyNames.AddItem( target, item );

                    ReleaseObject( element );
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if( disposable != null )
                {
                    disposable.Dispose();
                }
            }

            return target;
        }

		/// <summary>
		/// Places each child at its "index" attribute. The attribute defaults to 0 when missing or
		/// not a number, but an out-of-range number still throws. Returns the same array, or a
		/// larger copy when an index exceeds its length, so callers must use the result.
		/// </summary>
		private object ReadArray( object value )
		{
		    int maxIndex = -1;
		    Array array = value as Array;
		    if( array == null )
		        return value;

		    Type elementType = array.GetType().GetElementType();
		    ArrayList items = new ArrayList(), indices = new ArrayList();

		    IEnumerator children = GetChildren().GetEnumerator();

			try
			{
				while( children.MoveNext() )
				{
					object element = ExtractObject( children.Current );

					int index;
					try
					{
					    index = int.Parse( ReadAttribute( "index" ), culture );
					}
					catch( FormatException )
					{
					    index = 0;
					}
					catch( ArgumentNullException )
					{
					    index = 0;
					}

					// `maxIndex` starts at -1, so a source with no children never resizes the
					// array.
					if( index > maxIndex )
					    maxIndex = index;

					indices.Add( index );

					object item = null;
					if( AssemblyNames.Serializable( elementType ) )
					{
					    TypeConverter converter = TypeDescriptor.GetConverter( elementType );
					    string text = ReadText( null );
					    item = converter.ConvertFrom( null, culture, text );
					}
					else
					{
					    // An existing element at that index is read into in place. A new one is
					    // created only when the slot is empty or beyond the end.
					    if( index < array.Length )
					        item = array.GetValue( index );
					    if( item == null )
					        item = AssemblyNames.CreateObject( elementType, createObjectDelegate, ownerAssembly );
					    // Flag 16 stops `SerializeObject` from opening another element, because
					    // the item element is already extracted.
					    item = SerializeObject( null, item, null, ( ObjFlags )16 );
					}

					items.Add( item );
					ReleaseObject( element );
				}
			}
			finally
			{
				IDisposable disposable = children as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}

		    //grow the array when an index lies beyond its end
		    if( maxIndex >= array.Length )
		    {
		        // For example, a length-3 array with indices 0 and 5 becomes length 6. The three
		        // old values are copied, and slots 3 and 4 stay at their defaults.
		        Array resized = Array.CreateInstance( elementType, maxIndex + 1 );
		        array.CopyTo( resized, 0 );
		        array = resized;
		        value = array;
		    }

		    // `items` and `indices` are parallel lists. With a duplicated index, the later item
		    // wins, and slots not mentioned keep their old values.
		    for( int i = 0; i < items.Count; i ++ )
		    {
		        array.SetValue( items[ i ], ( int )indices[ i ] );
		    }

		    return value;
        }

        /// <summary>
        /// Resolves one object and fills it. It opens the named element, finds or creates the
        /// object, reads collection or array content, and lets the object read its members. Every
        /// return except a back-reference appends the result to `objects`.
        /// </summary>
        private object SerializeObject( string name, object value, string typeName, ObjFlags objFlags )
        {
            bool opened = false;
            bool assemblyPushed = false;
            Type t = null;

            // A back-reference returns an earlier object by its position in `objects`. Unreadable
            // or out-of-range text returns the passed value, and nothing is recorded.
            if( ( ( int )objFlags & 2 ) != 0 )
            {
                //the value refers to an object read before
                string text = this.ReadText( name );
                int index = 0;
                if( !int.TryParse( text, out index ) || index >= this.objects.Count )
                    return value;
                return this.objects[ index ];
            }

            // Only when neither bit 1 nor bit 16 is set does the object live in its own named
            // element. A null name reads from the current element.
            if( ( ( int )objFlags & 17 ) == 0 )
            {
                if( name != null && !OpenElement( name ) )
                {
                    // With the element missing, bit 1 of `persistFlags` clear and a persistable
                    // value, the value serializes itself through the shared nested instance
                    // instead of through this source.
                    if( value != null && ( ( int )persistFlags & 1 ) == 0 )
                    {
                        IPersistable persistable = value as IPersistable;
                        if( persistable != null )
                        {
                            if( nestedPersist == null )
                                nestedPersist = new NestedPersist( 0 );
                            persistable.Serialize( false, nestedPersist );
                        }
                    }
                    // Even a missing entry takes a slot in `objects`, so later reference indices
                    // stay aligned with the order of reads.
                    this.objects.Add( value );
                    return value;
                }
                opened = name != null;
            }

            bool lookup;
            bool process = false;

            if( typeName != null )
            {
                // For example, an owner in namespace "A.B" turns "Foo" into "A.B.Foo". A caller's
                // object is read into directly, and only a null value triggers creation.
                typeName = namespacePrefix + typeName;
                //an object the caller passes is read into; only a missing one is created
                lookup = value == null;
                process = value != null;
            }
            else
            {
                typeName = this.ReadAttribute( "type" );
                string assemblyName = this.ReadAttribute( "assembly" );
                if( typeName != null && assemblyName != null )
                {
                    // The current assembly is saved before loading the named one; the final step
                    // pops it back.
                    assemblyStack.Push( currentAssembly );
                    currentAssembly = AssemblyNames.LoadAssembly( assemblyName, ( ( int )persistFlags & 4 ) != 0 );
                    assemblyPushed = true;

                    // An existing value of a different type is dropped, so a new object of the
                    // stored type is created.
                    if( value != null && value.GetType().FullName != typeName )
                        value = null;
                }

                // With bit 1 set, a surviving value is read in place instead of being replaced by
                // a new instance.
                if( value != null && ( ( int )persistFlags & 1 ) != 0 )
                {
                    lookup = false;
                    process = true;
                }
                else
                    lookup = typeName != null || value != null;
            }

            if( lookup )
            {
                // `t` stays null when no lookup happens, so `ReadCollection` then falls back to
                // the value's runtime type.
                t = AssemblyNames.GetType( currentAssembly, typeName );
                if( t != null )
                {
                    value = AssemblyNames.CreateObject( t, createObjectDelegate, ownerAssembly );
                    process = value != null;
                }
            }

            if( process )
            {
                // Bit 4 reads collection items and bit 32 reads array items. Both can return a
                // different object, which then replaces `value` for the remaining steps.
                if( ( ( int )objFlags & 4 ) != 0 )
                    value = this.ReadCollection( value, t, objFlags );
                else if( ( ( int )objFlags & 32 ) != 0 )
                    value = this.ReadArray( value );

                IPersistable p = value as IPersistable;
                if( p != null )
                {
                    string savedText = null;
                    // With bit 1, member names are prefixed with this object's name. For example,
                    // an `elementText` of "Grid" and the name "Header" give "GridHeader" during
                    // the nested read, and "Grid" again afterwards.
                    if( ( ( int )objFlags & 1 ) != 0 )
                    {
                        savedText = this.elementText;
                        if( savedText == null )
                            this.elementText = name;
                        else
                            this.elementText += name;
                    }

                    p.Serialize( false, this );

                    if( ( ( int )objFlags & 1 ) != 0 )
                        this.elementText = savedText;
                }
            }

            // Cleanup runs in reverse order of setup: the element is closed, the assembly
            // restored, and the result recorded.
            if( opened )
                CloseElement();

            if( assemblyPushed )
                currentAssembly = ( Assembly )assemblyStack.Pop();

            this.objects.Add( value );
            return value;
        }
	}
}
