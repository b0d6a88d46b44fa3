/*
 * Static helpers for design time: cutting text out between a marker and an end character, pushing
 * a chart object into components through a reflected Chart property with change notifications, and
 * loading designer types on demand.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;

namespace DravoTec.WinForms.Internal
{
    internal struct DesignerHelper
    {
        internal const double MaxValue = double.MaxValue;

        /// <summary>
        /// Example: text "a[b]c", marker "[" and end ']' give start 2, end 3 and the result "b". A
        /// null marker starts at 0, a missing marker returns empty, and a missing end character
        /// returns the rest of the text.
        /// </summary>
        internal static string ExtractBetween(string text, string startMarker, char endChar)
        {
            int start = 0;

            if (startMarker != null)
            {
                start = text.IndexOf(startMarker);

                if (start == -1)
                {
                    return String.Empty;
                }
                start += startMarker.Length;
            }

            int end = text.IndexOf(endChar, start);

            if (end == -1)
            {
                return text.Substring(start);
            }
            return text.Substring(start, end - start);
        }

        internal static void NotifyComponentsChanged(IComponent[] components, object chart)
        {
            for (int i = 0; i < components.Length; i++)
            {
                IComponent component = components[i];
                IComponentChangeService componentChangeService = null;

                if (component.Site != null)
                {
                    componentChangeService = (IComponentChangeService)component.Site.GetService(typeof(IComponentChangeService));
                }

                if (componentChangeService != null)
                {
                    // The changing and changed notifications bracket the reflected set so the
                    // designer is told about the change; a component with no site still gets the
                    // value but raises no notifications.
                    componentChangeService.OnComponentChanging(component, null);
                }

                // A component with no settable Chart property throws MissingMethodException, which
                // is ignored so the loop goes on; other exceptions propagate.
                try
                {
                    component.GetType().InvokeMember("Chart", BindingFlags.SetProperty, null, component, new object[]
					{
						chart
					});
                }
                catch (MissingMethodException)
                {
                }

                if (componentChangeService != null)
                {
                    componentChangeService.OnComponentChanged(component, null, null, null);
                }
                TypeDescriptor.Refresh(component);
            }
        }

        /// <summary>
        /// Cached after the first successful load; a failed load leaves it null, so the next call
        /// tries again. LoadDesignerType returns null when the load fails or the type is not found.
        /// </summary>
        static Assembly designerAssembly;

        public static Type LoadDesignerType(string typeName)
        {
            Type result;

            try
            {
                if (designerAssembly == null)
                    designerAssembly = Assembly.Load("DravoTec.Designer, Version=7.0.1500.0");
                result = designerAssembly.GetType("DravoTec.Designer." + typeName);
            }
            catch
            {
                result = null;
            }
            return result;
        }
    }
}
