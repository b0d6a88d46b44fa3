/*
 * Connects the dockable-frame logic to a host that is also a WinForms control. Each added bar's
 * control becomes a child of that host, removals and clears mirror the base bar list, and layout
 * is recalculated after an add.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Provides support for dockable frames.
	/// </summary>
	public sealed class DockableFrame : DockableFrameCore
	{
		Control _container;
		Control.ControlCollection _controls;

		internal DockableFrame(IFrameClient host) : base(host)
		{
			_container = (Control)host;
			_controls = _container.Controls;
		}

		/// <summary>
		/// The control joins the host before the base class registers the bar, and the bar is then
		/// told whether its parent is visible. In design mode the control is disabled.
		/// </summary>
		public override void Add(IDockableBar bar, bool designMode)
		{
			Control control = (Control)bar.Control;
			if (designMode)
				control.Enabled = false;
			_controls.Add(control);
			base.Add(bar, designMode);
			bar.BarEvent(BarEvent.ParentVisible, _container.Visible);
		}

		public override void PostAdd(IDockableBar bar)
		{
			Ambient.RecalcLayout();
		}

		/// <summary>
		/// Walks the children from the end, because a disposed child can leave the collection and
		/// would shift the indices still to visit. Bars are disposed only if they implement
		/// IDisposable.
		/// </summary>
		public override void DeleteAll(bool disposing, object controlMain)
		{
			for (int c = _controls.Count - 1; 0 <= c; c--) 
			{
				Control ctrl = _controls[c];
				if (disposing)
					ctrl.Dispose();
			}
			_controls.Clear();
			if (disposing)
				foreach (object bar in Bars)
					if (bar is IDisposable)
						((IDisposable)bar).Dispose();
			base.DeleteAll (disposing, controlMain);
		}

		public override void RemoveBar(IDockableBar bar)
		{
			_controls.Remove((Control)bar.Control);
			base.RemoveBar(bar);
		}

		internal Control.ControlCollection Controls
		{
			get 
			{ 
				return _controls; 
			}
			set 
			{ 
				_controls = value; 
			}
		}

		internal Control Container
		{
			get { return _container; }
		}

		/// <summary>
		/// Reports the host's display area, and any assignment is ignored.
		/// </summary>
		public override Rectangle OutsideRectangle
		{
			get {return _container.DisplayRectangle;}
			set {}
		}
	}
}
