/*
 * Static helpers that forward an ambient to an object only when it implements the matching
 * requirement interface. All other objects are silently ignored.
 */
namespace DravoTec.WinForms.Internal {
	public sealed class AmbientUtils {
		AmbientUtils ()
		{
		}


		public static void SetAmbient (object obj, IAmbient ambient)
		{
			IRequiresAmbient are = obj as IRequiresAmbient;
			if (are != null) {
				are.SetAmbient (ambient);
			}
		}

		public static void SetFrameAmbient (object obj, IFrameAmbient ambient)
		{
			IRequiresFrameAmbient ifa = obj as IRequiresFrameAmbient;
			if (ifa != null) {
				ifa.SetAmbient (ambient);
			}
		}
	}
}
