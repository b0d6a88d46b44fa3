/*
 * Maps field names to metadata field descriptions as a plain dictionary.
 */
using System;
using System.Collections.Generic;
using TorriRa.BusinessLayer.Repository;

namespace TorriRa.SemanticEngine
{
  public class RepositoryFields : Dictionary<String, IMetaDataField>
  {
  }
}
