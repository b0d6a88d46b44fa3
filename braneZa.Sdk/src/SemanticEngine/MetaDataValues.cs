using System;
using System.Collections.Generic;
using TorriRa.BusinessLayer.Repository;

namespace TorriRa.SemanticEngine
{
  /// <summary>
  /// A list that treats a single empty value as a placeholder to be replaced.
  /// </summary>
  internal class MetaDataValues : List<IMetaDataValue>, IMetaDataValues
  {
    public void Add(String value)
    {
      base.Add(new MetaDataValue(value));
    }

    /// <summary>
    /// This hides List.Add rather than overriding it, so calls through List&lt;IMetaDataValue&gt;
    /// skip the placeholder removal.
    /// </summary>
    public new void Add(IMetaDataValue value)
    {
      // if we just have an empty value and are adding a real value
      // we should remove the empty value
      if ((this.Count == 1) &&
          (this[0].DisplayValue == ""))
      {
        this.Clear();
      }

      base.Add(value);
    }
  }
}
