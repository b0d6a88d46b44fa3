namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// A point of the chart's 3D model, in pixels; z runs into the depth of the chart.
	/// </summary>
	public struct Point3D
	{
		public int x;
		public int y;
		public int z;

		public Point3D(int x, int y, int z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public override string ToString()
		{
			return "{" + x + "," + y + "," + z + "}";
		}
	}
}
