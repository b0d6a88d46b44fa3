namespace DravoTec.WinForms.Internal.UI
{
	using System;
	using System.Drawing;
	using System.Resources;
	using System.Windows.Forms;

	/// <summary>
	/// Places the controls of a dialog from its layout resources: for a control named N the
	/// values N.Text, N.Location, N.Size and N.TabIndex. A value the layout does not hold keeps
	/// the control's own.
	/// </summary>
	internal sealed class ResourceFormLoader
	{
		readonly ResourceSet resources;
		readonly Type formType;

		internal ResourceFormLoader(ResourceSet resources, Type formType)
		{
			this.resources = resources;
			this.formType = formType;
		}

		/// <summary>The dialog the layout is for.</summary>
		internal Type FormType
		{
			get { return formType; }
		}

		internal object GetObject(string name)
		{
			if (resources == null)
				return null;
			try
			{
				return resources.GetObject(name);
			}
			catch (InvalidOperationException)
			{
				return null;
			}
		}

		internal string GetString(string name)
		{
			return GetObject(name) as string;
		}

		/// <summary>
		/// Names the control and applies the layout values found for it.
		/// </summary>
		internal void Apply(Control control, string name)
		{
			control.Name = name;
			string text = GetString(name + ".Text");
			if (text != null)
				control.Text = text;
			object location = GetObject(name + ".Location");
			if (location is Point)
				control.Location = (Point) location;
			object size = GetObject(name + ".Size");
			if (size is Size)
				control.Size = (Size) size;
			object tabIndex = GetObject(name + ".TabIndex");
			if (tabIndex is int)
				control.TabIndex = (int) tabIndex;
		}
	}
}
