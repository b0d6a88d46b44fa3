namespace DravoTec.WinForms
{
	using DravoTec.WinForms.Internal;
	using System.Collections;

	/// <summary>
	/// A reader over no stored content. An object the stream does not hold is read through it, so
	/// every setting it asks for is missing and takes its default value (unless the flags say
	/// that missing values keep the current ones).
	/// </summary>
	internal sealed class NestedPersist : PersistBase
	{
		public NestedPersist(int flags)
		{
			((IPersistBase)this).Flags = (PersFlags)flags;
		}

		protected override string ReadText(string name)
		{
			return null;
		}

		protected override object ExtractObject(object item)
		{
			return null;
		}

		protected override void ReleaseObject(object item)
		{
		}

		protected override string GetObjectTag(object item)
		{
			return null;
		}

		protected override object FindObject(string name)
		{
			return null;
		}

		protected override void ReleaseItem(object item)
		{
		}

		protected override string ReadAttribute(string name)
		{
			return null;
		}

		protected override IEnumerable GetChildren()
		{
			return new object[0];
		}
	}
}
