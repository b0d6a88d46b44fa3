/*
 * Exception base that keeps the resource key behind its message and carries that key through
 * serialization, written by GetObjectData and read back by the protected constructor.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

using TorriRa.Common;

namespace TorriRa.Exceptions
{
	/// <summary>
	/// Base of the core's exceptions. The message is the CommonResources text of the resource id,
	/// formatted with the arguments.
	/// </summary>
	[Serializable]
	public class BaseException : Exception
	{
		/// <summary>
		/// Shared by GetObjectData and the serialization constructor, so the name written and the
		/// name read always match.
		/// </summary>
		private const string ResourceIDSerializationName = "ResourceID";
		private readonly string _ResourceID;

		/// <summary>
		/// Leaves ResourceID null and the message at the Exception default.
		/// </summary>
		public BaseException()
		{
		}

		/// <summary>
		/// A null key throws ArgumentNullException from GetString; an unknown key becomes the
		/// message verbatim.
		/// </summary>
		public BaseException(string resourceID)
			: base(CommonResources.GetString(resourceID))
		{
			_ResourceID = resourceID;
		}

		/// <summary>
		/// With null or empty args the text is returned unformatted, so braces in it stay literal.
		/// </summary>
		public BaseException(string resourceID, params object[] args)
			: base(CommonResources.FormatString(resourceID, args))
		{
			_ResourceID = resourceID;
		}

		public BaseException(Exception innerException, string resourceID)
			: base(CommonResources.GetString(resourceID), innerException)
		{
			_ResourceID = resourceID;
		}

		public BaseException(Exception innerException, string resourceID, params object[] args)
			: base(CommonResources.FormatString(resourceID, args), innerException)
		{
			_ResourceID = resourceID;
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		protected BaseException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			_ResourceID = info.GetString(ResourceIDSerializationName);
		}

		/// <summary>
		/// The CommonResources key the message was made from.
		/// </summary>
		public string ResourceID
		{
			get { return _ResourceID; }
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue(ResourceIDSerializationName, _ResourceID);
		}
	}
}
