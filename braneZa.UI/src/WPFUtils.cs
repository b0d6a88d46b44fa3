/*
 * Collects WPF helpers for running a Loaded handler only once, searching up the logical tree
 * (through Parent) or the visual tree for an ancestor of a given type, marking a menu item
 * checkable with a check icon, and reading a mouse position in inches. The logical-tree search
 * alternates between a test of the current element and a dispatch on its runtime type. Each round
 * moves to the element's Parent until it meets a match, a stop type or the top of the tree.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;

namespace TorriRa.UI
{
	public static class WPFUtils
	{
		#region Weak Event Handler(s)

		/// <summary>
		/// Keeps the real handler and subscribes its own method to Loaded, so the element holds the
		/// wrapper until the first Loaded event runs.
		/// </summary>
		private class LoadedEventHandlerWrapper
		{
			#region Fields

			private RoutedEventHandler _realLoadedHandler;

			#endregion

			#region Methods

			public static void RegisterForOneLoadedEvent(FrameworkElement eventSender,
																		 RoutedEventHandler oneTimeLoadedHandler)
			{
				LoadedEventHandlerWrapper wrapper = new LoadedEventHandlerWrapper(oneTimeLoadedHandler);
				eventSender.Loaded += wrapper.LoadedEventHandlerWrapperFunction;
			}

			#endregion

			#region Constructors

			public LoadedEventHandlerWrapper(RoutedEventHandler realLoadedHandler)
			{
				if (realLoadedHandler == null) throw new ArgumentNullException("realLoadedHandler");

				_realLoadedHandler = realLoadedHandler;
			}

			#endregion

			#region Event Handler(s)

			private void LoadedEventHandlerWrapperFunction(object sender, RoutedEventArgs e)
			{
				FrameworkElement frameworkElement = sender as FrameworkElement;
				if (frameworkElement == null) return;

				// Unsubscribing before the call means the real handler runs at most once even if
				// the element loads again; if sender is not a FrameworkElement, the wrapper stays
				// subscribed and nothing is called.
				frameworkElement.Loaded -= this.LoadedEventHandlerWrapperFunction;
				if (_realLoadedHandler != null)
				{
					_realLoadedHandler(sender, e);
					_realLoadedHandler = null;
				}
		}

			#endregion
		}

		#endregion

		#region Methods

		public static ParentTypeToFind FindTypeSpecificParent<ParentTypeToFind>(
			  object element,
			  Type parentTypeToHalt)
			where ParentTypeToFind : class
		{
			//don't have a visual element we can get the parent of, continue in other function
			return FindTypeSpecificParentStepTwo<ParentTypeToFind>(element, parentTypeToHalt);
		}

		/// <summary>
		/// The element itself is tested first, so a starting element that is already of the wanted
		/// type is returned.
		/// </summary>
		public static ParentTypeToFind FindTypeSpecificParent<ParentTypeToFind>(
			  FrameworkElement element,
			  Type parentTypeToHalt)
			where ParentTypeToFind : class
		{
			ParentTypeToFind objFound;
			if (FindTypeSpecificParentStepOne<ParentTypeToFind>(element, parentTypeToHalt, out objFound))
			{
				return objFound;
			}
			return FindTypeSpecificParentStepTwo<ParentTypeToFind>(element.Parent, parentTypeToHalt);
		}

		public static ParentTypeToFind FindTypeSpecificParent<ParentTypeToFind>(
			  FrameworkContentElement element,
			  Type parentTypeToHalt)
			where ParentTypeToFind : class
		{
			ParentTypeToFind objFound;
			if (FindTypeSpecificParentStepOne<ParentTypeToFind>(element, parentTypeToHalt, out objFound))
			{
				return objFound;
			}
			return FindTypeSpecificParentStepTwo<ParentTypeToFind>(element.Parent, parentTypeToHalt);
		}

		public static void SetContextMenuItemCheckable(MenuItem mi)
		{
			mi.IsCheckable = true;
			Image checkImage = new Image();
			// Each call builds a new Image from the embedded check bitmap.
			checkImage.Source = CommonTools.ConvertWin32ImageToWPF(Properties.Resources.ContextMenuCheck20x20, System.Drawing.Imaging.ImageFormat.Png);
			mi.Icon = checkImage;
		}

		public static DependencyObject GetDependencyObjectFromVisualTree(DependencyObject startObject, Type type)
		{
			//Walk up the visual tree to find an object of the given type, starting from startObject.
			DependencyObject objCurrent = startObject;
			// Unlike FindTypeSpecificParent, this follows VisualTreeHelper parents, tests
			// startObject itself and returns null once the top is passed without a match.
			while (objCurrent != null)
			{
				if (type.IsInstanceOfType(objCurrent))
					break;
				objCurrent = VisualTreeHelper.GetParent(objCurrent);
			}
			return objCurrent;
		}

		public static void RegisterForOneLoadedEvent(FrameworkElement eventSender,
			                                         RoutedEventHandler oneTimeLoadedHandler)
		{
			LoadedEventHandlerWrapper.RegisterForOneLoadedEvent(eventSender, oneTimeLoadedHandler);
		}

		public static Point GetMouseEventPositionInInch(MouseEventArgs mouseEventArgs, IInputElement frameOfReference)
		{
			// GetPosition gives the point relative to frameOfReference in WPF device-independent
			// units, which ConvertDiToInch turns into inches.
			return ValueConverters.LengthUnitConverter.ConvertDiToInch(mouseEventArgs.GetPosition(frameOfReference));
		}

		/// <summary>
		/// Returns true when the search should end: the element is null (nothing found), is of the
		/// wanted type (objFound set) or is of the halt type (nothing found); the wanted-type test
		/// comes first, so an element of both types is returned.
		/// </summary>
		private static bool FindTypeSpecificParentStepOne<ParentTypeToFind>(object element,
																			 Type parentTypeToHalt, out ParentTypeToFind objFound)
			where ParentTypeToFind : class
		{
			objFound = null;

			if (element == null)
			{
				return true;
			}
			//see if this parent is what we are looking for
			ParentTypeToFind parentToFind = element as ParentTypeToFind;
			if (parentToFind != null)
			{
				objFound = parentToFind;
				return true;
			}
			if (parentTypeToHalt.IsInstanceOfType(element))
			{
				return true;
			}
			return false;
		}

		private static ParentTypeToFind FindTypeSpecificParentStepTwo<ParentTypeToFind>(object element,
				  Type parentTypeToHalt)
			where ParentTypeToFind : class
		{
			// FrameworkContentElement is tried before FrameworkElement, and any other object,
			// including null, ends the search with null; for example, looking for a Window upward
			// from a Button with Grid as the halt type returns null as soon as a Grid is met.
			FrameworkContentElement contentElement = element as FrameworkContentElement;
			if (contentElement != null)
			{
				return FindTypeSpecificParent<ParentTypeToFind>(contentElement, parentTypeToHalt);
			}
			FrameworkElement frameworkElement = element as FrameworkElement;
			if (frameworkElement != null)
			{
				return FindTypeSpecificParent<ParentTypeToFind>(frameworkElement, parentTypeToHalt);
			}
			return null;
		}

		#endregion
	}
}
