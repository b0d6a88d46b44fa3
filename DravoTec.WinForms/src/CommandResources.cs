namespace DravoTec.WinForms
{
	using System.IO;
	using System.Resources;

	/// <summary>
	/// The resources a command collection reads its commands from: the resource set with the
	/// texts and images, and the open "Commands" table.
	/// </summary>
	internal struct CommandResources
	{
		public ResourceSet resourceSet;
		public MemoryStream stream;
		public BinaryReader reader;
	}
}
