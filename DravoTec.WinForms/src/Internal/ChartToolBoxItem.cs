namespace DravoTec.WinForms.Internal
{
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Runtime.Serialization;

	/// <summary>
	/// The chart's entry in the designer's toolbox: a chart dropped on a form starts with sample
	/// data, since it has none of its own yet.
	/// </summary>
	[Serializable]
	internal sealed class ChartToolBoxItem : ToolboxItem
	{
		public ChartToolBoxItem() : base(typeof(Chart))
		{
		}

		ChartToolBoxItem(SerializationInfo info, StreamingContext context)
		{
			Deserialize(info, context);
		}

		protected override IComponent[] CreateComponentsCore(System.ComponentModel.Design.IDesignerHost host)
		{
			IComponent[] components = base.CreateComponentsCore(host);
			foreach (IComponent component in components)
			{
				Chart chart = component as Chart;
				if (chart != null)
					chart.RandomData.Update();
			}
			return components;
		}
	}
}
