/*
 * Manages chart highlighting: it turns hover, move, leave and key events from highlight sources,
 * and programmatic requests, into a current resolver plus a HighlightModes value, and announces
 * each change through the Highlighting and Highlighted events. One flags bitfield holds both user
 * options and transient tracking state, and its low three bits are merged into the modes on every
 * change. Mouse-driven highlighting runs only while Persistent is set, and Lock clears that bit
 * while a programmatic highlight holds a lock. All changes go through the private HighlightItem
 * overloads and Dispatch, and ApplyHighlight later layers gallery-supplied and own point
 * attributes onto elements being drawn.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using DravoTec.WinForms.Internal.Highlight;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// ExpandableObjectConverter lets a property grid expand this object into its public
	/// properties.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class HighlightAttributes : IHighlightManager, IDisposable, IPersistable, IRequiresAmbient
	{
		/// <summary>
		/// Initializes a new instance of this class with default values.
		/// </summary>
		public HighlightAttributes() : this(null)
		{
		}

		/// <summary>
		/// The chart may be null here; SetAmbient supplies it later, and the mouse, URL and
		/// highlight paths read ambient without checking it.
		/// </summary>
		internal HighlightAttributes(Chart chart)
		{
			ambient = chart;
		}

		/// <summary>
		/// Highlights the given series or chart element.
		/// </summary>
		/// <param name="item"></param>
		public void HighlightItem(object item)
		{
			// Releases every lock and clears the current highlight first, so a non-hit-test item
			// leaves nothing highlighted.
			ClearHighlight(null);
			IHitTestElement hte = item as IHitTestElement;
			if (hte == null)
				return;
			// A whole series is tracked as a PointTrackObject with point index -1 instead of the
			// series attributes object itself.
			if (item is SeriesAttributes)
			{
				int series = ((SeriesAttributes)item).Series;
				hte = new PointTrackObject(ambient, series, -1, false, false);
			}

			((IHighlightManager)this).ShowHighlightedObject(hte, MouseButtons.Left);
			((IHighlightManager)this).Lock(1);
		}

		/// <summary>
		/// Passing true releases all locks before clearing, unlike the interface ClearHighlight,
		/// which leaves locks in place.
		/// </summary>
		public void ClearHighlight(object sender)
		{
			HighlightItem(sender, true);
		}

		HighlightState IHighlightManager.GetState(HighlightType type, object o)
		{
			if (resolver == null)
				return HighlightState.Normal;
			return resolver.GetState(type, o);
		}

		Highlightable IHighlightManager.CanHighlight(HighlightType type, object o)
		{
			if (resolver == null)
				return Highlightable.No;
			return resolver.CanHighlight(type, o);
		}

		#region IDisposable Members

		void IDisposable.Dispose()
		{
			if (pointAttributes != null)
			{
				((IDisposable)pointAttributes).Dispose();
			}
			// Dropping the cached gallery attributes makes a later ApplyHighlight fetch them
			// again.
			ClearCache();
		}

		#endregion

		void IPersistable.Serialize(bool save, IPersistBase ar)
		{
			// Only the option bits in SerializedMask are written; a load replaces all flags, so
			// transient bits such as Pending, IgnoreSource and ModesSet start cleared.
			HighlightFlags loadedFlags = (HighlightFlags)ar.Serialize("Flags", flags & HighlightFlags.SerializedMask, HighlightFlags.DefaultFlags);
			if (!save)
				flags = loadedFlags;
			speed = (HighlightSpeed)ar.Serialize("Speed", speed, HighlightSpeed.Normal);
			pointAttributes = (PointAttributes)ar.Serialize("PointAttributes", pointAttributes, null, 0);
		}

		#region IRequiresAmbient Members

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient as Chart;
		}

		#endregion

		#region IHighlightManager Members

		void IHighlightManager.HighlightItem(object sender, HighlightEventArgs e)
		{
			HighlightItem(sender, e, true);
		}

		void IHighlightManager.OnMouseMove(int x, int y, IHighlightSource sender)
		{
			// Mouse tracking is skipped while highlighting is disabled or locked by a programmatic
			// highlight.
			if ((flags & HighlightFlags.Persistent) == 0)
				return;

			bool resetMouse = false;
			// A Pending bit left by OnMouseHover is consumed here, and the source's mouse tracking
			// is reset once.
			if ((flags & HighlightFlags.Pending) != 0)
			{
				flags &= ~HighlightFlags.Pending;
				resetMouse = true;
			}
			// Any movement restarts the hover count, so the hover delay is measured from the last
			// move.
			primeCounter = 0;

			if (IsHighlighting)
			{
				HighlightEventArgs e = new HighlightEventArgs();
				// The pointer left the highlighted element, so the highlight is cleared.
				if (!sender.IsHighlight(ambient, new System.Drawing.Point(x, y), e))
				{
					HighlightItem(sender, false);
					resetMouse = true;
				}
				else if (!resolver.Equals(e.Resolver))
				{
					// Immediate mode switches straight to the new element; otherwise the old
					// highlight is cleared and the new one waits for hover.
					if ((e.Mode & HighlightModes.Immediate) != 0)
					{
						HighlightItem(sender, e, false);
					}
					else
					{
						HighlightItem(sender, false);
						resetMouse = true;
					}
				}
			}

			if (resetMouse)
				sender.ResetMouse();
		}

		// -------------------------------------------------------------------
		// OnMouseHover
		// -------------------------------------------------------------------
		void IHighlightManager.OnMouseHover(object src, IHighlightSource sender)
		{
			if ((flags & HighlightFlags.Persistent) == 0)
				return;
			// No hover highlighting while the chart holds mouse capture.
			if (ambient.Capture)
				return;

			// Speed is read as a count of hover events: with a speed of 3, the first two hovers
			// only reset the mouse and the third goes on to hit-test.
			primeCounter++;
			if (primeCounter < (int)speed)
			{
				sender.ResetMouse();
				return;
			}

			// A source marked by Ignore swallows one hover; the bit turns into Pending, which the
			// next OnMouseMove consumes.
			if ((flags & HighlightFlags.IgnoreSource) != 0)
			{
				flags &= ~HighlightFlags.IgnoreSource;
				flags |= HighlightFlags.Pending;
				return;
			}

			// Hit-tests at the current cursor position converted to the source control's
			// coordinates.
			Point p = ((Control)src).PointToClient(Control.MousePosition);
			HighlightEventArgs e = new HighlightEventArgs();
			if (sender.IsHighlight(ambient, p, e))
			{
				HighlightItem(sender, e, false);
			}
			else
			{
				HighlightItem(sender, false);
				sender.ResetMouse();
			}
		}

		// -------------------------------------------------------------------
		// OnMouseLeave
		// -------------------------------------------------------------------
		void IHighlightManager.OnMouseLeave(IHighlightSource sender)
		{
			if ((flags & HighlightFlags.Persistent) == 0)
				return;
			primeCounter = 0;
			HighlightItem(sender, false);
		}

		// -------------------------------------------------------------------
		// OnMouseEnter
		// -------------------------------------------------------------------
		void IHighlightManager.OnMouseEnter(IHighlightSource sender)
		{
			// While IgnoreSource is set, the first source entered is remembered, and entering a
			// different source ends the ignore.
			if ((flags & HighlightFlags.IgnoreSource) == 0)
				return;

			// Cross container
			if (ambienthighlightManager == null)
			{
				ambienthighlightManager = sender;
			}
			else if (ambienthighlightManager != sender)
			{
				flags &= ~HighlightFlags.IgnoreSource;
				ambienthighlightManager = null;
			}
		}

		IHighlightResolver IHighlightManager.Resolver
		{
			get { return resolver; }
		}

		HighlightModes IHighlightManager.Mode
		{
			get
			{
				return modes;
			}
		}

		void IHighlightManager.ApplyHighlight(AttributesBase attr)
		{
			// Gallery highlight attributes are cached per gallery and mode; a change in either
			// reloads them.
			if (subGallery != attr.gallery ||
				 modeCache != modes)
			{
				// Cache new attributes
				modeCache = modes;
				subGallery = attr.gallery;
				ClearCache();
				deckAttributes = (PointAttributes)attr.galleryType.GetAttr(
					attr.galleryIndex, GalleryAttribute.Highlight, this, null);
			}
			// Gallery attributes are applied first and this object's own PointAttributes second,
			// on top of them.
			if (deckAttributes != null)
			{
				deckAttributes.Apply(attr);
			}
			if (pointAttributes != null)
			{
				// Add own highlight attributes
				pointAttributes.Apply(attr);
			}
		}


		void IHighlightManager.Ignore(IHighlightSource sender)
		{
			// The ignored source is stored so OnMouseEnter can tell when the pointer reaches
			// another source.
			flags |= HighlightFlags.IgnoreSource;
			ambienthighlightManager = sender;
			if (sender != null)
			{
				sender.ResetMouse();
			}
		}

		IUIObject IHighlightManager.GetUIObject(HighlightEventArgs e)
		{
			return null;
		}

		int IHighlightManager.Lock(int by)
		{
			// Locks nest: Lock(1) from a count of 0 clears Persistent, and the Lock(-1) that
			// returns the count to 0 sets Persistent again only if Enabled; Lock(0) only returns
			// the count.
			if (highlightCount == 0 && by > 0)
				flags &= ~HighlightFlags.Persistent;
			highlightCount += by;
			if (highlightCount == 0 && by < 0)
			{
				if ((flags & HighlightFlags.EnabledFlag) != 0)
					flags |= HighlightFlags.Persistent;
				else
					flags &= ~HighlightFlags.Persistent;
			}
			return highlightCount;
		}

		void IHighlightManager.GenerateEvent(HighlightEvent e, IUIObject target)
		{
			// Only the Url event is handled; any other event does nothing.
			switch (e)
			{
				case HighlightEvent.Url:
					ambient.OnProcessUrl(target);
					break;
			}
		}

		event HighlightEventHandler IHighlightManager.Highlighted
		{
			add { Highlighted += value; }
			remove { Highlighted -= value; }
		}

		void IHighlightManager.ShowHighlightedObject(IHitTestElement o, System.Windows.Forms.MouseButtons button)
		{
			IHighlightObject ho = o as IHighlightObject;
			if (ho != null)
			{
				HighlightEventArgs e = new HighlightEventArgs();
				e.Resolver = resolver;
				e.MouseButton = button;
				// Nothing is shown unless the object hit-tests at its own context data and leaves
				// a resolver in the arguments.
				if (ho.IsHighlight(ambient, o.ContextData, e) && e.Resolver != null)
				{
					HighlightItem(null, e, true);
				}
			}
		}

		void IHighlightManager.ClearHighlight(object src)
		{
			HighlightItem(src, false);
		}

		#endregion

		internal event HighlightEventHandler Highlighted;
		internal event HighlightingEventHandler Highlighting;

		internal bool IsHighlighting
		{
			get { return (modes & HighlightModes.On) != 0; }
		}

		private IHighlightResolver Dispatch(
			object src,
			HighlightEventArgs highEg,
			IHighlightResolver curResolver)
		{
			// Highlighting runs first and may replace the resolver; with no current resolver it
			// gets synthetic left-click arguments at 0,0.
			if (Highlighting != null)
			{
				HighlightingEventArgs ee;
				if (curResolver == null)
				{
					ee = new HighlightingEventArgs(
						new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0),
						null);
				}
				else
				{
					ee = curResolver.GetHighlightingEventArgs();
					ee.Resolver = curResolver;
				}
				Highlighting(src, ee);
				if (ee.Resolver != curResolver)
				{
					// The handler supplied another resolver
					curResolver = ee.Resolver;
				}
			}
			// Highlighted receives the caller's arguments unchanged, even if Highlighting
			// substituted the resolver.
			if (Highlighted != null)
			{
				Highlighted(src, highEg);
			}
			return curResolver;
		}

		private void HighlightItem(object src, HighlightEventArgs highEg, bool noModeChange)
		{
			// Before a new highlight, listeners get a Transition event carrying the old resolver,
			// while Highlighting sees the new one.
			if (Highlighted != null && IsHighlighting)
			{
				// With noModeChange, re-highlighting the same resolver does nothing; mouse and key
				// paths pass false and always re-dispatch.
				if (noModeChange && resolver.Equals(highEg.Resolver))
				{
					// Same object: No need to do anything
					return;
				}

				// Transition, i.e. unhighlight old object
				modes = (HighlightModes)((int)flags & ModeMask);
				HighlightEventArgs transition = new HighlightEventArgs(
					HighlightModes.Transition);
				transition.Resolver = resolver;
				resolver = highEg.Resolver;
				resolver = Dispatch(src, transition, resolver);
			}

			// ModesSet records whether the last resolver could highlight series; when that
			// changes, the cached gallery attributes are dropped.
			bool wasSet = (flags & HighlightFlags.ModesSet) != 0;
			bool canHighlight = highEg.Resolver.CanHighlight(HighlightType.Series, new SeriesPointInfo()) != Highlightable.No;
			if (canHighlight != wasSet)
			{
				ClearCache();
			}
			if (canHighlight)
			{
				flags |= HighlightFlags.ModesSet;
			}
			else
			{
				flags &= ~HighlightFlags.ModesSet;
			}

			// Was On
			modes = highEg.Mode | HighlightModes.On;
			resolver = highEg.Resolver;
			// The final modes are the requested mode plus On plus the Dimmed and URL flag bits,
			// and they are written back into the event arguments.
			modes = (HighlightModes)((int)modes | ((int)flags & ModeMask));
			highEg.Mode = modes;
			resolver = Dispatch(src, highEg, resolver);
		}

		internal void HandleHighlightKey(bool pressed, KeyEventArgs e, IHighlightSource sender)
		{
			// Repaints only when the resolver reports it consumed the key.
			if (resolver != null && resolver.OnKey(pressed, e))
			{
				// Need to repaint			
				HighlightEventArgs hae = new HighlightEventArgs(HighlightModes.Immediate);
				hae.Resolver = resolver;
				HighlightItem(sender, hae, false);
			}
		}

		internal void RefreshHighlightModes() // Change MouseFlags
		{
			// Replaces only the low three mode bits with the current flag bits, keeping On and any
			// other bits.
			modes &= (HighlightModes)~ModeMask;
			modes = (HighlightModes)((int)modes | ((int)flags & ModeMask));
			Dispatch(null, new HighlightEventArgs(
				modes | HighlightModes.GlobalChange), resolver);
		}

		private void ClearCache()
		{
			deckAttributes = null;
			// NoGallery makes the next ApplyHighlight comparison fail and reload.
			subGallery = NoGallery;
		}

		internal bool Url
		{
			get { return (flags & HighlightFlags.UrlEnabled) != 0; }
			set
			{
				if (value)
				{
					flags |= HighlightFlags.UrlEnabled;
				}
				else
				{
					flags &= ~HighlightFlags.UrlEnabled;
				}
				// Need to change MouseFlags
				RefreshHighlightModes();
			}
		}

		/// <summary>
		/// Bits inside ModeMask (Dimmed2, UrlEnabled) double as HighlightModes bits; the rest are
		/// options or tracking state.
		/// </summary>
		[Flags]
		enum HighlightFlags
		{
			Dimmed2 = 0x0002,
			UrlEnabled = 0x0004,
			Persistent = 0x0100,
			IgnoreSource = 0x0200,
			Pending = 0x0400,
			EnabledFlag = 0x0800,
			ModesSet = 0x1000,
			IgnorePointFormat = 0x2000,
			/// <summary>
			/// SerializedMask covers IgnorePointFormat, EnabledFlag, Persistent and Dimmed2;
			/// DefaultFlags is EnabledFlag, Persistent and Dimmed2.
			/// </summary>
			SerializedMask = 0x2902,
			DefaultFlags = 0x0902
		}

		internal void MarkHighlightPending()
		{
			flags |= HighlightFlags.Pending;
		}

		void HighlightItem(object src, bool unlock)
		{
			// Unlocking releases all locks at once by passing the negated count to Lock.
			if (unlock && highlightCount != 0)
			{
				((IHighlightManager)this).Lock(-highlightCount);
			}

			// A locked or disabled highlight survives ordinary clears; only an unlocking clear
			// removes it.
			if (!IsHighlighting || (!unlock && (flags & HighlightFlags.Persistent) == 0))
				return;

			// Drops On and every non-flag mode bit, then announces None with a null resolver.
			modes = (HighlightModes)((int)flags & ModeMask);
			if (Highlighted != null)
			{
				Dispatch(src, new HighlightEventArgs(HighlightModes.None), null);
			}
			resolver = null;
		}

		public override string ToString()
		{
			return "Highlight Attributes";
		}

		[
		DefaultValue(true),
		EldevexDescriptionAttribute("HighlightAttributes.Enabled"),
		NotifyParentProperty(true),
		]
		public bool Enabled
		{
			get { return (flags & HighlightFlags.EnabledFlag) != 0; }
			set
			{
				if (value)
				{
					flags |= HighlightFlags.EnabledFlag;
					// While a lock is held, Persistent is left alone; Lock restores it from
					// Enabled on release.
					if (highlightCount == 0)
						flags |= HighlightFlags.Persistent;
				}
				else
				{
					flags &= ~HighlightFlags.EnabledFlag;
					if (highlightCount == 0)
						flags &= ~HighlightFlags.Persistent;
				}
			}
		}

		[
		DefaultValue(true),
		EldevexDescriptionAttribute("HighlightAttributes.Dimmed"),
		NotifyParentProperty(true),
		]
		public bool Dimmed
		{
			get { return (flags & HighlightFlags.Dimmed2) != 0; }
			set
			{
				if (value)
				{
					flags |= HighlightFlags.Dimmed2;
				}
				else
				{
					flags &= ~HighlightFlags.Dimmed2;
				}
			}
		}

		[
		DefaultValue(false),
		EldevexDescriptionAttribute("HighlightAttributes.IgnorePointAttributes"),
		NotifyParentProperty(true),
		]
		public bool IgnorePointAttributes
		{
			get { return (flags & HighlightFlags.IgnorePointFormat) != 0; }
			set
			{
				if (value)
				{
					flags |= HighlightFlags.IgnorePointFormat;
				}
				else
				{
					flags &= ~HighlightFlags.IgnorePointFormat;
				}
			}
		}

		[
		DefaultValue(HighlightSpeed.Normal),
		EldevexDescriptionAttribute("HighlightAttributes.Speed"),
		NotifyParentProperty(true),
		]
		public HighlightSpeed Speed
		{
			get { return speed; }
			set { speed = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public PointAttributes PointAttributes
		{
			get
			{
				// Created on first access so callers can always set properties on it.
				if (pointAttributes == null)
					pointAttributes = new PointAttributes();
				return pointAttributes;
			}
		}

		#region fields

		/// <summary>
		/// Low three bits shared between HighlightFlags and HighlightModes.
		/// </summary>
		const int ModeMask = 0x7;
		const Gallery NoGallery = (Gallery)(-1);

		HighlightModes modes;
		HighlightSpeed speed = HighlightSpeed.Normal;
		HighlightFlags flags = HighlightFlags.DefaultFlags;
		IHighlightSource ambienthighlightManager;
		Chart ambient;
		int highlightCount;
		IHighlightResolver resolver;
		/// <summary>
		/// Counts hover events since the last move or leave, compared against speed.
		/// </summary>
		int primeCounter;
		PointAttributes pointAttributes;
		/// <summary>
		/// Gallery-supplied highlight attributes cached for subGallery and modeCache.
		/// </summary>
		PointAttributes deckAttributes;
		Gallery subGallery;
		HighlightModes modeCache;

		#endregion
	}
}
