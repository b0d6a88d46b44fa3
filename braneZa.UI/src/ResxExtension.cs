using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows.Markup;

namespace TorriRa.UI
{
    /// <summary>
    /// XAML markup extension that reads a string from an embedded resource of this assembly:
    /// {Resx ResxName=TorriRa.UI.Strings, Key=UIControl.Button.Ok}. A missing key shows as the key.
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class ResxExtension : MarkupExtension
    {
        private static readonly Dictionary<string, ResourceManager> _managers = new Dictionary<string, ResourceManager>();

        public string ResxName { get; set; }

        public string Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            ResourceManager manager;
            lock (_managers)
            {
                if (!_managers.TryGetValue(ResxName, out manager))
                {
                    manager = new ResourceManager(ResxName, typeof(ResxExtension).Assembly);
                    _managers.Add(ResxName, manager);
                }
            }
            return manager.GetString(Key) ?? Key;
        }
    }
}
