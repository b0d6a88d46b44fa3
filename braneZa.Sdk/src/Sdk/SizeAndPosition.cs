using System;
using TorriRa.RDL;

namespace TorriRa.Sdk
{
	/// <summary>
	/// Used to track the size and position of an arbitrary element. Could be in RDL, pixels or
	/// a .Net construct.
	/// </summary>
	/// <typeparam name="T">Type of value to store.</typeparam>
	public struct SizeAndPosition<T>
	{
		/// <summary>
		/// Create a new instance from the values specified.
		/// </summary>
		/// <param name="top">Vertical axis position</param>
		/// <param name="left">Horizontal axis position.</param>
		/// <param name="height">Items height.</param>
		/// <param name="width">Items width.</param>
		public SizeAndPosition(T top, T left, T height, T width)
		{
			// A struct constructor must assign every field. All four values are stored as given,
			// with no validation or ordering between them.
			_top = top;
			_left = left;
			_height = height;
			_width = width;
		}

		/// <summary>
		/// Returns the top position.
		/// </summary>
		public T Top
		{
			get
			{
				return _top;
			}
		}

		/// <summary>
		/// Returns the left position.
		/// </summary>
		public T Left
		{
			get
			{
				return _left;
			}
		}

		/// <summary>
		/// Returns the height.
		/// </summary>
		public T Height
		{
			get
			{
				return _height;
			}
		}

		/// <summary>
		/// Returns the width.
		/// </summary>
		public T Width
		{
			get
			{
				return _width;
			}
		}

		/// <summary>
		/// Returns the Zero value for this SizeAndPosition.
		/// </summary>
		public static readonly SizeAndPosition<T> Zero = new SizeAndPosition<T>();

		#region Members
		/// <summary>
		/// Readonly fields make each instance immutable. Zero, which is built with the default
		/// constructor, holds default(T) in all four fields, for example 0 for numeric T or null
		/// for reference T.
		/// </summary>
		private readonly T _top;
		private readonly T _left;
		private readonly T _height;
		private readonly T _width;
		#endregion Members
	}
}
