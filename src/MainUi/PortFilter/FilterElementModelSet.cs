/*
 * Serializable wrapper around a list of parameter filter element models that can be indexed and
 * enumerated. Through ISerializable, GetObjectData writes the list under "Models" along with a
 * "Version" entry. The private constructor reads the list back from "Models".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Common;
using RevitCommon;

namespace MainUi.PortFilter
{
  [Obsolete]
  [Serializable]
  public sealed class FilterElementModelSet : IEnumerable<ParameterFilterElementModel>, IEnumerable, ISerializable
  {
    /// <summary>
    /// The input sequence is copied into a new list, so later changes to the source do not show
    /// here. A null sequence makes AddRange throw.
    /// </summary>
    public FilterElementModelSet(IEnumerable<ParameterFilterElementModel> models)
    {
      this.models = new List<ParameterFilterElementModel>();
      this.Models.AddRange(models);
    }

    /// <summary>
    /// Like List, this throws for any index outside 0 to Count - 1.
    /// </summary>
    public ParameterFilterElementModel this[int i] => this.Models[i];

    private List<ParameterFilterElementModel> Models => this.models;

    public IEnumerator<ParameterFilterElementModel> GetEnumerator()
    {
      return this.Models.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() => this.Models.GetEnumerator();

    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      // "Version" is stored next to the list, but the deserializing constructor reads only
      // "Models".
      info.AddValue("Version", 1);
      info.AddValue("Models", this.Models, typeof (List<ParameterFilterElementModel>));
    }

    private FilterElementModelSet(SerializationInfo info, StreamingContext context)
    {
      this.models = new List<ParameterFilterElementModel>();
      // The list is read back under the same key and type that GetObjectData wrote.
      this.models = (List<ParameterFilterElementModel>) info.GetValue("Models", typeof (List<ParameterFilterElementModel>));
    }

    private readonly List<ParameterFilterElementModel> models;
  }
}
