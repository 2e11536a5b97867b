/*
 * Keeps an in-memory set of OpeningBody records for one Revit Document and answers lookups by
 * host, pipe or opening element id. Host and pipe matching by id compares a body's link instance
 * id when it has one, and its plain element id otherwise, so an element in a link is found through
 * its link instance. Bodies leave the set one at a time, through a key built from an opening id,
 * or in batches found by the related-id lookups. Every lookup scans the whole set, so its cost
 * grows with the number of stored bodies.
 */
namespace Detection
{
  using System.Runtime.CompilerServices;
  using System.Collections.Generic;
  using System.Linq;
  using Autodesk.Revit.DB;
  using Common;
  using Common.Collections;
  using RevitCommon;
  using ArgumentHelperExtensions = Common.ArgumentHelperExtensions;

  public class OpeningCache
  {
    private readonly Document document;
    /// <summary>
    /// Being a set, it rejects a body equal to one already stored (by OpeningBody's equality), and
    /// Add then returns false.
    /// </summary>
    private ISet<OpeningBody> bodies;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public OpeningCache(Document doc)
    {
      bodies = new HashSet<OpeningBody>();
      // A null document is rejected here, so Doc is never null after construction.
      ArgumentHelperExtensions.AssertNotNull(doc, "doc");
      document = doc;
    }

    public Document Doc
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return document; }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public IList<OpeningBody> FindByHostOrPipe(ElementId id)
    {
      ArgumentHelperExtensions.AssertNotNull(id, "id");
      // Returns a new list, empty when nothing matches, so callers can change it without touching
      // the cache.
      return bodies.Where(body => MatchesHost(body, id) || MatchesPipe(body, id)).ToList();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public IList<OpeningBody> FindByHostsOrPipes(ICollection<ElementId> ids)
    {
      ArgumentHelperExtensions.AssertNotNull(ids, "ids");
      return bodies.Where(body => MatchesAnyHost(body, ids) || MatchesAnyPipe(body, ids)).ToList();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public OpeningBody FindByHostAndPipe(ElemWrap host, ElemWrap pipe)
    {
      ArgumentHelperExtensions.AssertNotNull(host, "host");
      ArgumentHelperExtensions.AssertNotNull(pipe, "pipe");
      // Both host and pipe must match, including their link instances. Returns null when none
      // match; if several match, the one returned depends on set enumeration order.
      return bodies.FirstOrDefault(
        body => MatchesHost(body, host) && MatchesPipe(body, pipe));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public OpeningBody FindByOpening(ElementId openingId)
    {
      ArgumentHelperExtensions.AssertNotNull(openingId, "openingId");
      return bodies.FirstOrDefault(body => body.OpeningId == openingId);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public IList<OpeningBody> FindByOpenings(ICollection<ElementId> ids)
    {
      ArgumentHelperExtensions.AssertNotNull(ids, "ids");
      return bodies.Where(body => ids.Contains(body.OpeningId)).ToList();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public IList<OpeningBody> FindByRelated(ElementId id)
    {
      ArgumentHelperExtensions.AssertNotNull(id, "id");
      // Same as FindByHostOrPipe but also matches a body whose opening itself has this id.
      return bodies.Where(body => MatchesHost(body, id) || MatchesPipe(body, id) || body.OpeningId == id).ToList();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public IList<OpeningBody> FindByRelated(ICollection<ElementId> ids)
    {
      ArgumentHelperExtensions.AssertNotNull(ids, "ids");
      return bodies.Where(body => MatchesAnyHost(body, ids) || MatchesAnyPipe(body, ids) || ids.Contains(body.OpeningId)).ToList();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool MatchesHost(OpeningBody openingBody, ElementId id)
    {
      ArgumentHelperExtensions.AssertNotNull(openingBody, "openingBody");
      ArgumentHelperExtensions.AssertNotNull(id, "id");
      // When HostInstanceId is set, only it is compared. For a body with HostInstanceId 5 and
      // HostId 12, id 5 matches and id 12 does not.
      if (openingBody.HostInstanceId == null)
      {
        if (openingBody.HostId == id) return true;
      }
      else if (openingBody.HostInstanceId == id) return true;

      return false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool MatchesHost(OpeningBody openingBody, ElemWrap host)
    {
      ArgumentHelperExtensions.AssertNotNull(openingBody, "openingBody");
      ArgumentHelperExtensions.AssertNotNull(host, "host");
      // Unlike the id overload, this checks both ids: HostInstanceId must equal the wrapper's link
      // instance id, which the null-conditional makes null for a host outside a link, and HostId
      // must equal the host's own id.
      return openingBody.HostInstanceId == host?.LinkInstanceWrap?.Id && openingBody.HostId == host.Id;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool MatchesAnyHost(OpeningBody openingBody, ICollection<ElementId> ids)
    {
      ArgumentHelperExtensions.AssertNotNull(openingBody, "openingBody");
      ArgumentHelperExtensions.AssertNotNull(ids, "ids");
      // Same instance-first rule as MatchesHost, tested against every id in the collection.
      if (openingBody.HostInstanceId == null)
      {
        if (ids.Contains(openingBody.HostId)) return true;
      }
      else if (ids.Contains(openingBody.HostInstanceId)) return true;

      return false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool MatchesPipe(OpeningBody openingBody, ElementId id)
    {
      ArgumentHelperExtensions.AssertNotNull(openingBody, "openingBody");
      ArgumentHelperExtensions.AssertNotNull(id, "id");
      // Same instance-first rule as MatchesHost, applied to the pipe ids.
      if (openingBody.PipeInstanceId == null)
      {
        if (openingBody.PipeId == id) return true;
      }
      else if (openingBody.PipeInstanceId == id) return true;

      return false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool MatchesPipe(OpeningBody openingBody, ElemWrap pipe)
    {
      ArgumentHelperExtensions.AssertNotNull(openingBody, "openingBody");
      ArgumentHelperExtensions.AssertNotNull(pipe, "pipe");
      // Both the link instance id (null when the pipe has no link instance) and the pipe's own id
      // must agree.
      return openingBody.PipeInstanceId == pipe?.LinkInstanceWrap?.Id && openingBody.PipeId == pipe.Id;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool MatchesAnyPipe(OpeningBody openingBody, ICollection<ElementId> ids)
    {
      ArgumentHelperExtensions.AssertNotNull(openingBody, "openingBody");
      ArgumentHelperExtensions.AssertNotNull(ids, "ids");
      if (openingBody.PipeInstanceId == null)
      {
        if (ids.Contains(openingBody.PipeId)) return true;
      }
      else if (ids.Contains(openingBody.PipeInstanceId)) return true;

      return false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Add(OpeningBody openingBody)
    {
      ArgumentHelperExtensions.AssertNotNull(openingBody, "openingBody");
      return bodies.Add(openingBody);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Remove(OpeningBody openingBody)
    {
      ArgumentHelperExtensions.AssertNotNull(openingBody, "openingBody");
      return bodies.Remove(openingBody);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int Remove(ICollection<OpeningBody> openingBodies)
    {
      ArgumentHelperExtensions.AssertNotNull(openingBodies, "openingBodies");
      // Calls Remove for each body and counts only those that were stored; a body listed twice
      // counts once, since its second removal returns false.
      return openingBodies.Count(Remove);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool RemoveOpening(ElementId openingId)
    {
      ArgumentHelperExtensions.AssertNotNull(openingId, "openingId");

      // The key body serves only to locate the stored body equal to it in the set.
      var indexKey = OpeningBody.CreateIndexKey(openingId);

      return bodies.Remove(indexKey);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int RemoveOpenings(ICollection<ElementId> openingIds)
    {
      ArgumentHelperExtensions.AssertNotNull(openingIds, "openingIds");
      // Counts the ids whose body was found and removed.
      return openingIds.Count(RemoveOpening);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int RemoveRelated(ElementId id)
    {
      ArgumentHelperExtensions.AssertNotNull(id, "id");
      // FindByRelated builds its list before anything is removed, so the set is not changed while
      // it is being enumerated.
      var openings = FindByRelated(id);
      return bodies.RemoveRange(openings);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int RemoveRelated(ICollection<ElementId> ids)
    {
      ArgumentHelperExtensions.AssertNotNull(ids, "ids");
      var openings = FindByRelated(ids);
      return bodies.RemoveRange(openings);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Clear()
    {
      // Leaves the document unchanged; only the stored bodies are dropped.
      bodies.Clear();
    }
  }
}
