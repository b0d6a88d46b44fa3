/*
 * Holds color, font and culture settings that either carry an explicit value or fall back to an
 * ambient provider, and defines a base collection that passes its ambient on to each item. In each
 * struct, an empty color or a null font or culture means "use the ambient". Get returns the
 * explicit value if there is one, otherwise asks the ambient, otherwise returns a fixed default.
 * The collection wraps an ArrayList. Add, AddRange, Insert, RemoveAt and Clear request a repaint
 * with the flags given at construction. Adds and inserts also hand items the ambient. When
 * position support is on, adds, inserts, removals and sorts renumber items that implement
 * IRequiresIndex.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Diagnostics;

namespace DravoTec.WinForms.Internal {

	public struct AmbientColor {
		Color color;
		ElementColor element;

		public AmbientColor (ElementColor element)
		{
			this.element = element;
			color = Color.Empty;
		}

		public ElementColor Element {
			get {
				return element;
			}
			set {
				element = value;
			}
		}

		public bool IsFromAmbient {
			get {
				return color.IsEmpty;
			}
		}

		public Color Get (IAmbientDisplay ambient)
		{
			// An explicit color wins over the ambient. With no ambient the result is Color.Empty
			// rather than some default color, so callers must be ready for an empty color.
			if (!color.IsEmpty) return color;
			else if (ambient == null) return Color.Empty;
			else return ambient.GetElementColor (element);
		}

		/// <summary>
		/// Passing Color.Empty puts the holder back into ambient mode, because IsFromAmbient tests
		/// for an empty color.
		/// </summary>
		public void Set (Color color)
		{
			this.color = color;
		}

		public void Serialize (string tagName, bool saving, IPersistBase pers)
		{
			pers.Serialize (tagName, ref color);
		}
	}

	public struct AmbientFont {

		Font font;

		/// <summary>
		/// With neither an explicit font nor an ambient, each call returns the result of a fresh
		/// DrawingHelpers.CreateDefaultFont call.
		/// </summary>
		public Font Get (IAmbientDisplay ambient)
		{
			if (font != null) { return font; }
			else if (ambient == null) { return DrawingHelpers.CreateDefaultFont (); }
			else { return ambient.AmbientFont; }
		}

		public bool IsFromAmbient {
			get {
				return font == null;
			}
		}

		/// <summary>
		/// The previously held font goes through DisposeFont before it is replaced. Passing null
		/// returns the holder to ambient mode.
		/// </summary>
		public void Set (Font font)
		{
			DrawingHelpers.DisposeFont (ref this.font, false);
			this.font = font;
		}

		public void Serialize (string tagName, bool saving, IPersistBase pers)
		{
			pers.Serialize (tagName, ref font);
		}

		public void Dispose ()
		{
			DrawingHelpers.DisposeFont (ref this.font, false);
		}
	}

	public struct AmbientCulture {

		System.Globalization.CultureInfo culture;

		public bool IsFromAmbient {
			get {
				return culture == null;
			}
		}

		public System.Globalization.CultureInfo Get (IAmbient ambient)
		{
			if (culture != null) { return culture; }
			else if (ambient == null) { return System.Globalization.CultureInfo.CurrentCulture; }
			else { return ambient.Culture; }
		}

		public void Set (System.Globalization.CultureInfo culture)
		{
			this.culture = culture;
		}

		public void Serialize (string tagName, bool saving, IPersistBase pers)
		{
			// The culture is persisted only by its Name. A null culture is written as null, and a
			// null name read back restores ambient mode.
			string name = culture == null ? null : culture.Name;
			if (saving) {
				pers.Serialize (tagName, ref name);
			}
			else {
				pers.Serialize (tagName, ref name);
				if (name == null) {
					culture = null;
				}
				else {
					// On load the culture is rebuilt from the stored name through the CultureInfo
					// constructor.
					culture = new System.Globalization.CultureInfo (name);
				}
			}
		}
	}

	[
	System.Diagnostics.DebuggerTypeProxy (typeof (RequiresAmbientCollection.ItemsDebugView)),
	System.Diagnostics.DebuggerDisplay ("Count = {Count} ({this.ToString()})")]
	public abstract class RequiresAmbientCollection: MarshalByRefObject,
											ICollection,
											IRequiresAmbient,
											IDisposable {
		/// <summary>
		/// The ambient may be null, in which case items get no ambient and repaints are skipped.
		/// When supportPosition is true, every mutation renumbers the affected items. The
		/// repaintFlags value is passed on each repaint the mutating methods request.
		/// </summary>
		IAmbient ambient;
		ArrayList arrayList;
		bool supportPosition;
		RepaintFlags repaintFlags;

		protected abstract object NewItem ();

		protected RequiresAmbientCollection (bool supportPosition, RepaintFlags repaintFlags)
			: this ((IAmbient)null, supportPosition, repaintFlags)
		{
		}

		protected RequiresAmbientCollection (IAmbient ambient, bool supportPosition, RepaintFlags repaintFlags)
		{
			this.ambient = ambient;
			this.repaintFlags = repaintFlags;
			arrayList = new ArrayList ();
			this.supportPosition = supportPosition;
		}

		void IRequiresAmbient.SetAmbient (IAmbient ambient)
		{
			SetAmbient (ambient);
		}

		/// <summary>
		/// The new ambient is pushed to every current item, even when it is null.
		/// </summary>
		protected virtual void SetAmbient (IAmbient ambient)
		{
			this.ambient = ambient;
			foreach (var o in this) {
				AmbientUtils.SetAmbient (o, ambient);
			}
		}

		void ICollection.CopyTo (Array array, int index)
		{
			arrayList.CopyTo (array, index);
		}

		bool ICollection.IsSynchronized {
			get {
				return arrayList.IsSynchronized;
			}
		}

		object ICollection.SyncRoot {
			get {
				return arrayList.SyncRoot;
			}
		}


		IEnumerator IEnumerable.GetEnumerator ()
		{
			return arrayList.GetEnumerator ();
		}

		/// <summary>
		/// Items that implement IDisposable are disposed, but they stay in the list.
		/// </summary>
		void IDisposable.Dispose ()
		{
			foreach (var o in arrayList) {
				var disposable = o as IDisposable;
				if (disposable != null) {
					disposable.Dispose ();
				}
			}
		}

		protected void Repaint ()
		{
			if (ambient != null) {
				ambient.Repaint ();
			}
		}

		protected void Repaint (RepaintFlags flags)
		{
			if (ambient != null) {
				ambient.Repaint (flags);
			}
		}

		/// <summary>
		/// Index is the item's intended position. Insert passes -1 here and assigns real positions
		/// afterwards.
		/// </summary>
		protected virtual void PrepareItemBeforeAdding (object item, int index)
		{
			if (ambient != null) {
				AmbientUtils.SetAmbient (item, ambient);
			}
			if (supportPosition) {
				SetIndex (item, index);
			}
		}

		protected object this [int index] {
			get {
				return arrayList [index];
			}
			set {
				// The setter stores the item and prepares it with its position, but requests no
				// repaint.
				arrayList [index] = value;
				PrepareItemBeforeAdding (value, index);
			}
		}

		protected IAmbient Ambient {
			get {
				return ambient;
			}
			set {
				ambient = value;
			}
		}

		
		void SetIndex (object item, int index)
		{
			var ir = item as IRequiresIndex;
			if (ir != null) {
				ir.SetIndex (index);
			}
		}

		protected void Remove (object item)
		{
			int index = arrayList.IndexOf (item);

			if (index >= 0) {
				RemoveAt (index);
			}
		}
		
		protected void Add (object item)
		{
			// Count before the add equals the new item's index: with 3 items, the new one gets
			// index 3.
			PrepareItemBeforeAdding (item, Count);
			arrayList.Add (item);
			Repaint (repaintFlags);
		}


		protected void AddRange (ICollection collection)
		{
			int index = Count;
			foreach (var item in collection) {
				// Items are numbered Count, Count+1 and so on, all before the list grows, so the
				// numbering matches where ArrayList.AddRange places them.
				PrepareItemBeforeAdding (item, index++);
			}
			arrayList.AddRange (collection);
			Repaint (repaintFlags);
		}

		protected void Insert (int index, object item)
		{
			// The loop below renumbers from the insertion point onward, including the new item.
			// Inserting at 1 into [a,b] gives a=0, new=1, b=2.
			PrepareItemBeforeAdding (item, -1);
			arrayList.Insert (index, item);
			if (supportPosition) {
				for (int i = index; i < arrayList.Count; i++) {
					SetIndex (arrayList [i], i);
				}
				SetIndex (item, index);
			}
			Repaint (repaintFlags);
		}

		protected void CopyTo (object[] items, int index)
		{
			arrayList.CopyTo (items, index);
		}

		protected void Sort (IComparer comparer)
		{
			// Sorting renumbers the items but triggers no redraw.
			arrayList.Sort (comparer);
			if (supportPosition) {
				for (int i = 0; i < arrayList.Count; i++) {
					SetIndex (arrayList [i], i);
				}
			}
		}

		[System.ComponentModel.Browsable (false)]
		public int Count {
			get {
				return arrayList.Count;
			}
		}

		public virtual void Clear ()
		{
			arrayList.Clear ();
			Repaint (repaintFlags);
		}

		public virtual void RemoveAt (int index)
		{
			// Items after the removed one shift down and are renumbered. Removing index 1 from
			// [a,b,c] gives c the index 1. The removed item keeps its old index.
			arrayList.RemoveAt (index);
			if (supportPosition) {
				for (int i = index; i < arrayList.Count; i++) {
					SetIndex (arrayList [i], i);
				}
			}
			Repaint (repaintFlags);
		}

		public int IndexOf (object obj)
		{
			return arrayList.IndexOf (obj);
		}

		public bool Contains (object item)
		{
			return arrayList.Contains (item);
		}

		/// <summary>
		/// Debugger proxy that shows the collection's contents as a plain array.
		/// </summary>
		class ItemsDebugView {
			[DebuggerBrowsable (DebuggerBrowsableState.Never)]
			RequiresAmbientCollection collection;

			public ItemsDebugView (RequiresAmbientCollection collection)
			{
				this.collection = collection;
			}

			public object[] GetItems ()
			{
				if (collection.arrayList == null) {
					return null;
				}
				return collection.arrayList.ToArray ();
			}
		}
	}
}
